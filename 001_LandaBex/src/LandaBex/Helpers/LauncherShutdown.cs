namespace LandaBex.Helpers
{
    /// <summary>
    /// Cierra el launcher cuando un juego lo pide al arrancar (lista EnabledGameCloseLauncher).
    /// </summary>
    public static class LauncherShutdown
    {
        public static void CloseLauncher()
        {
            Microsoft.UI.Xaml.Application.Current?.Exit();
        }
    }
}
