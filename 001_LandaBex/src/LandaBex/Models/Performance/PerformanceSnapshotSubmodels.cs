/*
 * Row models for the performance views: core usage and affinity choices, processes, GPU fans and
 * fan curves, startup programs and disks. Most are plain data with computed text. The numbers are
 * stored raw, and display strings are formatted from them on each read. Only GpuFanVisualModel
 * raises change events, and only for ImagePath.
 */
namespace LandaBex.Models.Performance
{
    public sealed class CoreUsageModel
    {
        public int Index { get; set; }
        public double UsagePercent { get; set; }
        public string Label => $"Core {Index}";
        /// <summary>
        /// The "0" format rounds, so 42.6 shows as "43%".
        /// </summary>
        public string UsageText => $"{UsagePercent:0}%";
    }

    public sealed class CoreAffinityOption
    {
        public int Index { get; set; }
        public bool IsSelected { get; set; }
        public string Label => $"Core {Index}";
    }

    public sealed class ProcessMetricModel
    {
        public int ProcessId { get; set; }
        public string Name { get; set; } = "";
        public string Detail { get; set; } = "";
        public string IconPath { get; set; } = "";
        public double CpuPercent { get; set; }
        public double MemoryMb { get; set; }
        public double PeakMemoryMb { get; set; }
        public bool IsAffinityTarget { get; set; }
        public bool CanTerminate { get; set; }

        /// <summary>
        /// CPU keeps one decimal and memory none. For example, 12.34 shows as "12.3%" and 1023.7
        /// shows as "1024 MB".
        /// </summary>
        public string CpuText => $"{CpuPercent:0.0}%";
        public string MemoryText => $"{MemoryMb:0} MB";
        public string PeakMemoryText => $"{PeakMemoryMb:0} MB";
    }

    public sealed class GpuFanMetricModel
    {
        public int FanId { get; set; }
        public string Name { get; set; } = "";
        public double Value { get; set; }
        public string Unit { get; set; } = "";
        /// <summary>
        /// The unit is added only when it is non-blank. For example, 1500.4 with "RPM" gives "1500
        /// RPM", and with no unit gives "1500".
        /// </summary>
        public string ValueText => string.IsNullOrWhiteSpace(Unit) ? $"{Value:0}" : $"{Value:0} {Unit}";
    }

    /// <summary>
    /// Only ImagePath raises PropertyChanged. Percent, Rpm and SpinAngle change silently, so
    /// anything bound to them or to their computed texts will not refresh on its own.
    /// </summary>
    public sealed class GpuFanVisualModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string _imagePath = "ms-appx:///Assets/Calmezo/fan0.png";

        public int FanId { get; set; }
        public string Name { get; set; } = "";
        public double Percent { get; set; }
        public double Rpm { get; set; }
        public double SpinAngle { get; set; }

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                if (_imagePath != value)
                {
                    _imagePath = value;
                    OnPropertyChanged(nameof(ImagePath));
                }
            }
        }

        /// <summary>
        /// A fan counts as spinning if either reading is positive, so Rpm 0 with Percent 30 still
        /// spins.
        /// </summary>
        public bool IsSpinning => Percent > 0 || Rpm > 0;
        public string PercentText => $"{Percent:0}%";
        public string RpmText => $"{Rpm:0} RPM";
        /// <summary>
        /// RPM is preferred whenever it is positive. For example, Rpm 0 with Percent 40 shows
        /// "40%".
        /// </summary>
        public string SpeedText => Rpm > 0 ? RpmText : PercentText;

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    public sealed class GpuFanCurvePoint
    {
        public double TemperatureC { get; set; }
        public double FanPercent { get; set; }
        /// <summary>
        /// Both values are rounded to whole numbers, so 65.5 °C shows as "66 C" under the default
        /// rounding.
        /// </summary>
        public string TemperatureText => $"{TemperatureC:0} C";
        public string FanPercentText => $"{FanPercent:0}%";
    }

    public sealed class StartupProgramModel
    {
        public string Name { get; set; } = "";
        public string Command { get; set; } = "";
        public string Source { get; set; } = "";
        public string Location { get; set; } = "";
        public string ApprovedLocation { get; set; } = "";
        public string ApprovedValueName { get; set; } = "";
        public string RegistryHiveName { get; set; } = "";
        public string RegistryViewName { get; set; } = "";
        public string HiddenId { get; set; } = "";
        public string IconPath { get; set; } = "";
        public string FileInfoText { get; set; } = "";
        public bool CanRemove { get; set; } = true;
        public bool CanToggle { get; set; } = true;
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Joins the source and location with " - ". With both empty, this gives just " - ".
        /// </summary>
        public string Detail => Source + " - " + Location;
        public string StatusText => IsEnabled ? "Activado" : "Desactivado";

        /// <summary>
        /// The first match wins. For example, a Source starting with "StartupApproved" reads
        /// "Historico de Windows" even when CanRemove is false. The checks ignore case.
        /// </summary>
        public string ProtectionText =>
            Source.Equals("App empaquetada", StringComparison.OrdinalIgnoreCase) ? "Declarada por la app" :
            Source.StartsWith("StartupApproved", StringComparison.OrdinalIgnoreCase) ? "Historico de Windows" :
            CanRemove ? "Editable" : "Sistema / protegido";

        /// <summary>
        /// Packaged apps are checked before CanToggle. Any other entry that cannot be toggled reads
        /// as needing administrator rights.
        /// </summary>
        public string ToggleHelpText =>
            Source.Equals("App empaquetada", StringComparison.OrdinalIgnoreCase) ? "Eliminar registro puede regenerarse" :
            CanToggle ? "Se puede activar/desactivar" :
            "Requiere permisos de administrador";
    }

    /// <summary>
    /// Holds the preformatted disk texts, with defaults until they are filled, alongside raw
    /// percentages for bars.
    /// </summary>
    public sealed class DiskMetricModel
    {
        public string Name { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string KindText { get; set; } = "Volumen";
        public string ReadText { get; set; } = "0 MB/s";
        public string WriteText { get; set; } = "0 MB/s";
        public string HealthText { get; set; } = "OK";
        public string SizeText { get; set; } = "N/D";
        public string FreeText { get; set; } = "N/D";
        public string UsedText { get; set; } = "N/D";
        public string DetailText { get; set; } = "";
        public double ActivePercent { get; set; }
        public double UsedPercent { get; set; }
    }
}
