// Stand-in for the NvAPIWrapper package (not served by any registry here). The app names these
// namespaces in using directives but calls nothing in them (NvAPIWrapper.Gpu is how
// ConfigPanel.10.xaml.cs spells it); an internal marker keeps each namespace present without
// adding any public member.
namespace NvAPIWrapper.Display { internal static class EspacioDeNombres { } }
namespace NvAPIWrapper.Gpu { internal static class EspacioDeNombres { } }
