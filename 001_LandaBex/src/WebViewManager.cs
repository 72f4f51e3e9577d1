using System;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using System.Linq;
using System.Diagnostics;

public static class WebViewManager
{
    private static CoreWebView2? _activeCore;
    private static int _fullscreenPid = -1;

    public static void Register(WebView2 webview)
    {
        if (webview == null) return;

        // Si ya tiene el core creado, enganchamos
        if (webview.CoreWebView2 != null)
        {
            AttachEvents(webview.CoreWebView2);
            _activeCore = webview.CoreWebView2; // guardamos el último
        }
        else
        {
            webview.CoreWebView2Initialized += (s, e) =>
            {
                AttachEvents(webview.CoreWebView2);
                _activeCore = webview.CoreWebView2;
            };
        }
    }

    // ----------------------- EVENTS -----------------------

    private static void AttachEvents(CoreWebView2 core)
    {
        // Nos aseguramos de no duplicar handlers
        core.ContainsFullScreenElementChanged -= Core_FullscreenChanged;

        core.ContainsFullScreenElementChanged += Core_FullscreenChanged;
    }

    private static void Core_FullscreenChanged(CoreWebView2 sender, object args)
    {
        if (!sender.ContainsFullScreenElement)
            return;

        try
        {
            // Buscar los renderers del WebView2 de esta vista (no los de otras apps ni los auxiliares)
            var propios = sender.Environment.GetProcessInfos()
                .Where(i => i.Kind == CoreWebView2ProcessKind.Renderer)
                .Select(i => i.ProcessId).ToHashSet();
            var all = Process.GetProcessesByName("msedgewebview2");

            // Buscar el proceso más reciente — ESE es el renderer del fullscreen
            var fullscreenProc = all
                .Where(p => propios.Contains(p.Id))
                .OrderByDescending(p => SafeStartTime(p))
                .FirstOrDefault();

            if (fullscreenProc != null)
            {
                _fullscreenPid = fullscreenProc.Id;
                Console.WriteLine($"🟧 Fullscreen detectado → PID {_fullscreenPid}");
            }
            else
            {
                Console.WriteLine("⚠ No se encontró proceso fullscreen WebView2.");
            }

            foreach (var p in all) p.Dispose();
        }
        catch (Exception ex)
        {
            Console.WriteLine("❌ Error detectando fullscreen: " + ex.Message);
        }
    }

    private static DateTime SafeStartTime(Process p)
    {
        try { return p.StartTime; }
        catch { return DateTime.MinValue; }
    }

    // ----------------------- CERRAR FULLSCREEN -----------------------

    public static void KillFullscreenWindow()
    {
        if (_fullscreenPid <= 0) return;

        try
        {
            using var proc = Process.GetProcessById(_fullscreenPid);

            // Esto CIERRA SOLO el renderer fullscreen
            proc.Kill(entireProcessTree: true);

            Console.WriteLine($"💀 Fullscreen cerrado (PID {_fullscreenPid})");
        }
        catch
        {
            // Proceso ya cerrado, no pasa nada
        }

        _fullscreenPid = -1;
    }
}
