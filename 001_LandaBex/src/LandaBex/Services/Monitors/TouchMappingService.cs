using System;
using System.Diagnostics;

namespace LandaBex.Services.Monitors
{
    /// <summary>
    /// Abre las herramientas de Windows para asignar la pantalla táctil a su monitor.
    /// </summary>
    public sealed class TouchMappingService
    {
        public bool TryStartTouchMapping(out string status)
        {
            return TryStart("MultiDigiMon.exe", "-touch",
                "Toca la pantalla del panel para asignarla.", out status);
        }

        public bool TryOpenTabletPcSettings(out string status)
        {
            return TryStart("control.exe", "/name Microsoft.TabletPCSettings",
                "Configuracion de Tablet PC abierta.", out status);
        }

        private static bool TryStart(string fileName, string arguments, string okStatus, out string status)
        {
            try
            {
                Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = true });
                status = okStatus;
                return true;
            }
            catch (Exception ex)
            {
                status = "No se pudo abrir " + fileName + ": " + ex.Message;
                return false;
            }
        }
    }
}
