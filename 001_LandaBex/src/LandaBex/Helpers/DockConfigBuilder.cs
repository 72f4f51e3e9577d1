/*
 * Copies the dock-related values from the shared SettingsManager.Settings into a new DockConfig,
 * pairing each Dock-prefixed setting with its DockConfig counterpart.
 */
using System.Linq;
using InutilDock.Models;

namespace LandaBex.Helpers;

/// <summary>
/// Construye un DockConfig desde LauncherSettings.
/// </summary>
public static class DockConfigBuilder
{
    /// <summary>
    /// Each call builds a fresh DockConfig, and ToList gives the config its own list of active
    /// screens instead of the settings collection itself.
    /// </summary>
    public static DockConfig FromLauncherSettings()
    {
        var s = SettingsManager.Settings;

        return new DockConfig
        {
            DockEnTodasPantallas = s.DockEnTodasPantallas,
            PantallasActivas = s.DockPantallasActivas.ToList(),

            IconWidth = s.DockIconWidth,
            IconHeight = s.DockIconHeight,
            IconSpacing = s.DockIconSpacing,
            IconCornerRadius = s.DockIconCornerRadius,
            IconPadding = s.DockIconPadding,
            IconBackgroundHex = s.DockIconBackgroundHex,

            BarraAutoHide = s.DockAutoHide,
            BarraAutoHideSegundos = s.DockAutoHideSegundos,

            BackgroundHex = s.DockBackgroundHex,
            BackgroundTransparent = s.DockBackgroundTransparent,
            FondoAutoSize = s.DockFondoAutoSize,
            FondoHeight = s.DockFondoHeight
        };
    }
}
