using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace LandaBex.Helpers
{
    /// <summary>
    /// Inicio con Windows: entrada en HKCU\...\Run con permisos normales, o tarea programada con
    /// privilegios elevados cuando el launcher debe abrirse como administrador.
    /// </summary>
    public static class StartWithWindowsHelper
    {
        private const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string NombreEntrada = "InutilLauncher";

        public static void Enable(bool runAsAdmin = false)
        {
            Disable();
            string exe = Environment.ProcessPath ?? string.Empty;
            if (runAsAdmin)
            {
                EjecutarSchtasks($"/Create /F /SC ONLOGON /RL HIGHEST /TN \"{NombreEntrada}\" /TR \"\\\"{exe}\\\"\"");
                return;
            }

            using var key = Registry.CurrentUser.CreateSubKey(RunKeyPath);
            key.SetValue(NombreEntrada, $"\"{exe}\"");
        }

        public static void Disable()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunKeyPath, writable: true))
                key?.DeleteValue(NombreEntrada, throwOnMissingValue: false);
            if (ExisteTarea())
                EjecutarSchtasks($"/Delete /F /TN \"{NombreEntrada}\"");
        }

        public static string GetStartupModeText()
        {
            if (ExisteTarea())
                return "Inicio con Windows: tarea programada como administrador.";
            using var key = Registry.CurrentUser.OpenSubKey(RunKeyPath);
            return key?.GetValue(NombreEntrada) != null
                ? "Inicio con Windows: entrada de registro (permisos normales)."
                : "Inicio con Windows desactivado.";
        }

        private static bool ExisteTarea() => EjecutarSchtasks($"/Query /TN \"{NombreEntrada}\"") == 0;

        private static int EjecutarSchtasks(string argumentos)
        {
            try
            {
                using var proceso = Process.Start(new ProcessStartInfo("schtasks.exe", argumentos)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
                proceso!.WaitForExit();
                return proceso.ExitCode;
            }
            catch
            {
                return -1;
            }
        }
    }
}
