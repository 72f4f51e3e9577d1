// Stand-in for the NvAPIWrapper package (not served by any registry here): no NVIDIA driver API is
// reachable, so no physical GPU is ever listed.
namespace NvAPIWrapper.GPU
{
    public class PhysicalGPU
    {
        private PhysicalGPU(int id, string fullName)
        {
            GPUId = id;
            FullName = fullName;
        }

        public int GPUId { get; }
        public string FullName { get; }

        public static PhysicalGPU[] GetPhysicalGPUs() => Array.Empty<PhysicalGPU>();
    }
}
