using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using LandaBex.Helpers.MainWindow;
using Microsoft.UI.Dispatching;
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using WinRT;

namespace LandaBex;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : Application
{
    private Window _window;
    private static System.Threading.Mutex? _singleInstanceMutex;
    public static Window MainAppWindow { get; private set; }

    /// <summary>
    /// Initializes the singleton application object.  This is the first line of authored code
    /// executed, and as such is the logical equivalent of main() or WinMain().
    /// </summary>
    public App()
    {
        this.InitializeComponent();

        this.UnhandledException -= new Microsoft.UI.Xaml.UnhandledExceptionEventHandler(App_UnhandledException_DebugBreak);

        // Crear acceso directo con el appUserModelId del perfil PackageSparseHost
        // para que las notificaciones de tostada muestren el logo correcto
        WindowsShortcutHelper.CrearShortcutForzandoActualizacion();

        // Inicializar el sistema de notificaciones toast
        WindowsToastHelper.Inicializar();
    }

    /// <summary>
    /// Debug
    /// </summary>
    private void App_UnhandledException_DebugBreak(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
    }

    /// <summary>
    /// Invoked when the application is launched.
    /// </summary>
    /// <param name="args">Details about the launch request and process.</param>
    protected override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
    {
        // --- Single-instance guard ---
        _singleInstanceMutex = new System.Threading.Mutex(true, @"Global\InutilLauncher_SingleInstance", out bool isFirstInstance);
        if (!isFirstInstance)
        {
            Environment.Exit(0);
            return;
        }

        _window = new MainWindow();
        MainAppWindow = _window;
        _window.Activate();
    }
}
