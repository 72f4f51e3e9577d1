/*
 * Reads and writes one VoipConfig as indented JSON. A missing file, a read error, malformed JSON
 * or a literal null all fall back to a new VoipConfig, so Load never returns null.
 */
using System;
using System.IO;
using System.Text.Json;
using LandaBex.Models.Voip;

namespace LandaBex.Helpers.Voip
{
    // Ajustes de VoIP (audio, dispositivos, sonidos, volumen por participante) en
    // %LocalAppData%\Inutil_Launcher\voip_config.json.
    public static class VoipConfigHelper
    {
        private static readonly string ConfigPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher", "voip_config.json");

        public static VoipConfig Load()
        {
            try
            {
                if (File.Exists(ConfigPath))
                    return JsonSerializer.Deserialize<VoipConfig>(File.ReadAllText(ConfigPath)) ?? new VoipConfig();
            }
            catch (Exception)
            {
            }

            return new VoipConfig();
        }

        public static void Save(VoipConfig config)
        {
            // The folder may not exist on first save. GetDirectoryName of this full path has a
            // parent, hence the null-forgiving operator.
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath)!);
            File.WriteAllText(ConfigPath, JsonSerializer.Serialize(config, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
