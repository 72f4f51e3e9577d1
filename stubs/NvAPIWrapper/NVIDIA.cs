// Stand-in for the NvAPIWrapper package (not served by any registry here). There is no NVIDIA
// driver API off Windows, so the library starts and finds no GPU.
namespace NvAPIWrapper
{
    public static class NVIDIA
    {
        public static void Initialize() { }
    }
}
