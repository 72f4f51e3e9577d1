/*
 * Describes one selectable GPU fan target: its index, internal and display names, and whether it
 * means automatic control.
 */
using LibreHardwareMonitor.Hardware;
using NvAPIWrapper;
using NvAPIWrapper.Display;

namespace LandaBex.Services.Performance
{
    public sealed class GpuFanTargetOption
    {
        public int Index { get; set; }
        public string Name { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public bool IsAutomatic { get; set; }
    }
}
