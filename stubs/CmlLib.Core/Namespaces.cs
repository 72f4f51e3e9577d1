// Stand-in for the CmlLib.Core package (not served by any registry here). The app names these
// namespaces in using directives but calls nothing in them; an internal marker keeps each
// namespace present without adding any public member.
namespace CmlLib.Core.Events { internal static class EspacioDeNombres { } }
namespace CmlLib.Core.Installer.NeoForge { internal static class EspacioDeNombres { } }
