/*
 * Perfil de optimizacion de un juego: el ejecutable al que se aplica y las opciones de arranque
 * que GameOptimizationService pone en marcha al detectarlo.
 */
namespace LandaBex.Models.Performance
{
    public sealed class GameOptimizationProfile
    {
        public string Name { get; set; } = "";
        public string Path { get; set; } = "";
        public bool AutoApply { get; set; } = true;
        public string Mode { get; set; } = "Equilibrado";
        public bool HighPriority { get; set; }
        public bool PreferDedicatedGpu { get; set; }
        public bool SuspendBackgroundHints { get; set; }
        public bool DisableFullscreenOptimizations { get; set; }
        public bool HighDpiApplicationScaling { get; set; }
        public bool DisableEnhancedPointerPrecision { get; set; }
        public bool UseHighPerformancePowerPlan { get; set; }
        public bool EnableWindowsGameMode { get; set; }

        public string Detail => $"{Mode} | {Path}";
    }
}
