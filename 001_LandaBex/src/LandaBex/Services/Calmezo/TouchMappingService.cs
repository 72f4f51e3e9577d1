using System;
using System.Diagnostics;
using System.IO;

namespace LandaBex.Services.Calmezo;

/// <summary>
/// Abre las herramientas de Windows que asignan la pantalla táctil del panel Calmezo a su monitor:
/// la identificación táctil (MultiDigiMon -touch) y la configuración de Tablet PC.
/// </summary>
public sealed class TouchMappingService
{
    public bool TryStartTouchMapping(out string status)
    {
        var exe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "MultiDigiMon.exe");
        return Lanzar(exe, "-touch", "Toca la pantalla que se indica para asignar el táctil a su monitor.", out status);
    }

    public bool TryOpenTabletPcSettings(out string status)
    {
        var exe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "control.exe");
        return Lanzar(exe, "/name Microsoft.TabletPCSettings", "Configuración de Tablet PC abierta.", out status);
    }

    private static bool Lanzar(string exe, string argumentos, string mensajeOk, out string status)
    {
        try
        {
            if (!File.Exists(exe))
            {
                status = $"❌ No se encontró {Path.GetFileName(exe)} en este equipo.";
                return false;
            }

            Process.Start(new ProcessStartInfo(exe, argumentos) { UseShellExecute = true });
            status = mensajeOk;
            return true;
        }
        catch (Exception ex)
        {
            status = "❌ Error al abrir la herramienta táctil: " + ex.Message;
            return false;
        }
    }
}
