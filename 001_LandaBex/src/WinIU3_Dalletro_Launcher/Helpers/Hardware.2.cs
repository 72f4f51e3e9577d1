/*
 * Reads hardware identifiers through WMI: the first non-blank ProcessorId of Win32_Processor and
 * the first non-blank PNPDeviceID of Win32_VideoController, each trimmed. If the query throws or
 * yields nothing usable, the method returns the machine name plus _CPU or _GPU, so it always
 * produces a string.
 */
using System;
using System.Management; // Necesario para leer WMI

namespace WinIU3_Dalletro_Launcher.Helpers
{
    public static class Hardware
    {
        /// <summary>
        /// Devuelve el ProcessorId del CPU principal (RAW, sin normalizar).
        /// </summary>
        public static string GetCpuId()
        {
            try
            {
                // The using blocks dispose both the searcher and the result collection; the loop
                // returns at the first usable entry in WMI's order.
                using (var searcher = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
                {
                    using (var results = searcher.Get())
                    foreach (var obj in results)
                    {
                        // The indexer can yield null, hence the null-conditional ToString.
                        string id = obj["ProcessorId"]?.ToString();
                        if (!string.IsNullOrWhiteSpace(id))
                            return id.Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only exceptions are logged; an empty result reaches the fallback without a
                // message.
                Console.WriteLine("⚠️ Error al obtener CPUID: " + ex.Message);
            }

            // fallback seguro
            return Environment.MachineName + "_CPU";
        }

        /// <summary>
        /// Devuelve el PNPDeviceID de la primera GPU disponible.
        /// </summary>
        public static string GetGpuId()
        {
            try
            {
                // With several adapters, the result depends on the order in which WMI lists them.
                using (var searcher = new ManagementObjectSearcher("select PNPDeviceID from Win32_VideoController"))
                {
                    using (var results = searcher.Get())
                    foreach (var obj in results)
                    {
                        string id = obj["PNPDeviceID"]?.ToString();
                        if (!string.IsNullOrWhiteSpace(id))
                            return id.Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠️ Error al obtener GPUID: " + ex.Message);
            }

            // fallback seguro
            return Environment.MachineName + "_GPU";
        }

        /// <summary>
        /// (Opcional) Obtiene el nombre del equipo.
        /// </summary>
        public static string GetMachineName()
        {
            // Environment.MachineName throws InvalidOperationException when the name cannot be
            // read; that case returns Desconocido.
            try { return Environment.MachineName; }
            catch { return "Desconocido"; }
        }
    }
}
