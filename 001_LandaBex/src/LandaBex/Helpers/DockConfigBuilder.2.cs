/*
 * Builds a dock configuration from the launcher's saved settings, copying each dock setting onto
 * the matching DockConfig property.
 */
using InutilDock.Models;
using System.Linq;

namespace LandaBex.Helpers
{
    public static class DockConfigBuilder
    {
        public static DockConfig FromLauncherSettings()
        {
            // Settings are read once per call, so a config built earlier does not follow later
            // setting changes.
            var s = SettingsManager.Settings;

            // ToList gives the config its own list of active screens, so editing that list on the
            // config leaves the settings' collection untouched.
            return new DockConfig
            {
                // pantallas
                DockEnTodasPantallas = s.DockEnTodasPantallas,
                PantallasActivas = s.DockPantallasActivas.ToList(),

                // ICONOS
                IconWidth = s.DockIconWidth,
                IconHeight = s.DockIconHeight,
                IconSpacing = s.DockIconSpacing,
                IconCornerRadius = s.DockIconCornerRadius,
                IconPadding = s.DockIconPadding,
                IconBackgroundHex = s.DockIconBackgroundHex,

                // BARRA CONTENEDORA
                BarraAutoHide = s.DockAutoHide,
                BarraAutoHideSegundos = s.DockAutoHideSegundos,
                BackgroundHex = s.DockBackgroundHex,
                BackgroundTransparent = s.DockBackgroundTransparent,
                FondoAutoSize = s.DockFondoAutoSize,
                FondoHeight = s.DockFondoHeight
            };
        }
    }
}
