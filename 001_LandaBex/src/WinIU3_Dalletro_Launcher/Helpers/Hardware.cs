/*
 * Reads hardware identifiers through WMI to serve as a machine fingerprint: the first non-blank
 * processor id, the first non-blank video controller PNP id, and the machine name. Each method
 * swallows its errors and returns a fallback built from the machine name, so callers always get a
 * non-empty string.
 */
using System;
using System.Management;

namespace WinIU3_Dalletro_Launcher.Helpers
{
    public static class Hardware
    {
        /// <summary>
        /// Obtiene el identificador único del CPU (ProcessorId).
        /// </summary>
        public static string GetCpuId()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
                {
                    // Only the first row with a non-blank ProcessorId counts, so on a machine with
                    // several processors the result depends on the order WMI lists them in.
                    using (var results = searcher.Get())
                    foreach (ManagementBaseObject mo in results)
                    {
                        var id = mo["ProcessorId"]?.ToString();
                        if (!string.IsNullOrWhiteSpace(id))
                            return id.Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠️ Error al obtener CPUID: " + ex.Message);
            }

            // fallback si falla
            return $"{Environment.MachineName}_CPU";
        }

        /// <summary>
        /// Obtiene un identificador único del GPU (PNPDeviceID).
        /// </summary>
        public static string GetGpuId()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("select PNPDeviceID from Win32_VideoController"))
                {
                    // With several adapters, for example an integrated and a discrete one, the
                    // first non-blank PNPDeviceID in listing order wins.
                    using (var results = searcher.Get())
                    foreach (ManagementBaseObject mo in results)
                    {
                        var id = mo["PNPDeviceID"]?.ToString();
                        if (!string.IsNullOrWhiteSpace(id))
                            return id.Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠️ Error al obtener GPUID: " + ex.Message);
            }

            // fallback si falla
            return $"{Environment.MachineName}_GPU";
        }

        /// <summary>
        /// Obtiene el nombre del equipo (NetBIOS o host name).
        /// </summary>
        public static string GetMachineName()
        {
            try
            {
                return Environment.MachineName;
            }
            catch
            {
                return "Desconocido";
            }
        }
    }
}
