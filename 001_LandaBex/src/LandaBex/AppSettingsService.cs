/*
 * Tema de la aplicación guardado en los ajustes (ThemeIndex: 0 oscuro, 1 claro, 2 el del sistema),
 * como lo piden las páginas al cargar.
 */
using Microsoft.UI.Xaml;

namespace LandaBex;

public static class AppSettingsService
{
    public static ElementTheme ApplyCurrentTheme()
    {
        return SettingsManager.Settings?.ThemeIndex switch
        {
            0 => ElementTheme.Dark,
            1 => ElementTheme.Light,
            _ => ElementTheme.Default
        };
    }
}
