/*
 * Moves one existing WebView2 out of its page into a new full-screen window and puts it back when
 * that window closes. Open records the control's Grid parent, row and column in static fields,
 * reparents the control into the FullScreen page, places the window on the chosen monitor and
 * starts a once-a-second watchdog. Every close path, including Close and the watchdog, goes
 * through the window's Closed event. Its handler restores the control and clears the shared state
 * so that Open can run again.
 */
using LandaBex.Views.Popups;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using System;
using WinRT.Interop;

public static class FullScreenManager
{
    public static Window? FloatingWindow { get; private set; }
    public static FrameworkElement? FloatingPage { get; private set; }

    private static DispatcherTimer? watchdog;

    public static WebView2? ActiveWebView { get; private set; }

    private static Grid originalParent;
    private static int originalRow;
    private static int originalColumn;

    // --------------------------- ABRIR VIDEO ---------------------------

    public static void Open(WebView2 webView, int monitorIndex = 0)
    {
        // Only one floating window exists at a time, so a second Open just brings it forward and
        // ignores the new control and monitor index.
        if (FloatingWindow != null)
        {
            FloatingWindow.Activate();
            return;
        }

        // Guardar ubicación inicial
        originalParent = (Grid)((webView.Parent as FrameworkElement)!);
        originalRow = Grid.GetRow(webView);
        originalColumn = Grid.GetColumn(webView);

        // Sacar WebView del contenedor original
        ((Panel)originalParent).Children.Remove(webView);
        ActiveWebView = webView;

        // Crear ventana flotante
        FloatingWindow = new Window
        {
            ExtendsContentIntoTitleBar = true
        };

        var fullscreen = new FullScreen();
        FloatingPage = fullscreen;
        FloatingWindow.Content = fullscreen;

        // Meter video dentro del contenedor del fullscreen
        fullscreen.GetContainer().Children.Add(webView);

        FloatingWindow.Closed += OnClosed;
        FloatingWindow.Activate();

        MoveToMonitor(monitorIndex);
        StartWatchdog();
    }

    // --------------------------- CIERRE DE LA VENTANA ---------------------------

    private static void OnClosed(object sender, WindowEventArgs e)
    {
        StopWatchdog();

        // Quitar video de la ventana flotante
        var fullscreen = FloatingPage as FullScreen;
        if (fullscreen != null)
        {
            // The control must leave the full-screen container before it is added back, because an
            // element that still has a parent cannot be added to another panel.
            fullscreen.GetContainer().Children.Remove(ActiveWebView);
        }

        // Volver a poner WebView en su contenedor original
        ((Panel)originalParent).Children.Add(ActiveWebView);

        Grid.SetRow(ActiveWebView, originalRow);
        Grid.SetColumn(ActiveWebView, originalColumn);

        FloatingWindow = null;
        FloatingPage = null;
        ActiveWebView = null;
    }

    // --------------------------- MOVILIZAR A MONITOR ---------------------------

    private static void MoveToMonitor(int monitorIndex)
    {
        var hwnd = WindowNative.GetWindowHandle(FloatingWindow!);
        var winId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(hwnd);
        var appWin = AppWindow.GetFromWindowId(winId);

        var displays = DisplayArea.FindAll();
        // The index is clamped to the available displays: with two monitors, 5 becomes 1 and -1
        // becomes 0.
        var display = displays[Math.Clamp(monitorIndex, 0, displays.Count - 1)];

        appWin.Move(new Windows.Graphics.PointInt32(display.OuterBounds.X, display.OuterBounds.Y));
        appWin.SetPresenter(AppWindowPresenterKind.FullScreen);

        FloatingWindow.Activate();
    }

    // --------------------------- WATCHDOG (DETECTAR CIERRE REAL) ---------------------------

    private static void StartWatchdog()
    {
        // Each tick checks that the window still has a native handle. A zero handle, or an
        // exception from the lookup, triggers Close, which runs OnClosed and stops this timer.
        watchdog = new DispatcherTimer();
        watchdog.Interval = TimeSpan.FromMilliseconds(1000);

        watchdog.Tick += (s, e) =>
        {
            if (FloatingWindow == null)
            {
                StopWatchdog();
                return;
            }

            try
            {
                var hwnd = WindowNative.GetWindowHandle(FloatingWindow);
                if (hwnd == IntPtr.Zero)
                {
                    FloatingWindow.Close();
                }
            }
            catch
            {
                FloatingWindow?.Close();
            }
        };

        watchdog.Start();
    }

    private static void StopWatchdog()
    {
        watchdog?.Stop();
        watchdog = null;
    }

    // --------------------------- CIERRE EXTERNO ---------------------------

    public static void Close()
    {
        FloatingWindow?.Close();
    }
}
