// Stand-in for the NvAPIWrapper package (not served by any registry here). The app names this
// namespace in a using directive but calls nothing in it; an internal marker keeps it present
// without adding any public member.
namespace NvAPIWrapper.Display { internal static class EspacioDeNombres { } }
