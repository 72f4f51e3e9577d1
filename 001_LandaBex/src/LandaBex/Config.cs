/*
 * Keeps the launcher's settings in static properties with built-in defaults and stores part of
 * them as indented JSON in config.json under the user's roaming application data folder. Load must
 * run before the values are read, or the defaults stay in effect. Save writes the current values
 * back. Both go through the private ConfigData shape. CarpetaCovers and the API base are never
 * written.
 */
using LandaBex.Helpers;
using System;
using System.IO;
using System.Text.Json;

namespace LandaBex;

/// <summary>
/// Configuración persistente del lanzador guardada en config.json
/// </summary>
public static class Config
{
    /// <summary>
    /// The path is computed once, when the type first loads, and Load and Save share it.
    /// </summary>
    private static readonly string _configPath = System.IO.Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
        "InutilLauncher", "config.json");

    public static string TorrentDownloadFolder { get; set; } = TorrentPaths.DownloadsRoot;
    public static int MaxSimultaneousDownloads { get; set; } = 3;
    public static int DownloadSpeedLimitKB { get; set; } = 0; // 0 = sin límite
    public static bool AutoResumeTorrents { get; set; } = false;
    public static bool SaveCategoriesOnExit { get; set; } = true;
    /// <summary>Carpeta local de portadas de la comunidad.</summary>
    public static string CarpetaCovers { get; set; } = System.IO.Path.Combine(
        System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
        "InutilLauncher", "covers");
    /// <summary>Servidor base de la API de la comunidad; las portadas relativas cuelgan de él.</summary>
    public const string LOGIN_BASE_BETA = "https://api.launcher.example:5001";

    /// <summary>
    /// If the file is missing, holds bad JSON, deserializes to null or cannot be read, the current
    /// values stay unchanged, because the empty catch swallows the error.
    /// </summary>
    public static void Load()
    {
        try
        {
            if (!System.IO.File.Exists(_configPath)) return;
            var json = System.IO.File.ReadAllText(_configPath);
            var data = System.Text.Json.JsonSerializer.Deserialize<ConfigData>(json);
            if (data == null) return;
            // A key missing from the file yields the ConfigData default rather than the static
            // one. For example, a file without MaxSimultaneousDownloads sets it to 0, not 3.
            TorrentDownloadFolder = data.TorrentDownloadFolder;
            MaxSimultaneousDownloads = data.MaxSimultaneousDownloads;
            DownloadSpeedLimitKB = data.DownloadSpeedLimitKB;
            AutoResumeTorrents = data.AutoResumeTorrents;
            SaveCategoriesOnExit = data.SaveCategoriesOnExit;
        }
        catch { }
    }

    /// <summary>
    /// Unlike Load, errors from creating the folder or writing the file reach the caller.
    /// CreateDirectory lets the first save succeed when the folder does not exist yet.
    /// </summary>
    public static void Save()
    {
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_configPath)!);
        var data = new ConfigData
        {
            TorrentDownloadFolder = TorrentDownloadFolder,
            MaxSimultaneousDownloads = MaxSimultaneousDownloads,
            DownloadSpeedLimitKB = DownloadSpeedLimitKB,
            AutoResumeTorrents = AutoResumeTorrents,
            SaveCategoriesOnExit = SaveCategoriesOnExit
        };
        var json = System.Text.Json.JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true });
        System.IO.File.WriteAllText(_configPath, json);
    }

    /// <summary>
    /// Its property names become the JSON keys. Renaming one makes saved files stop loading that
    /// value.
    /// </summary>
    private class ConfigData
    {
        public string TorrentDownloadFolder { get; set; }
        public int MaxSimultaneousDownloads { get; set; }
        public int DownloadSpeedLimitKB { get; set; }
        public bool AutoResumeTorrents { get; set; }
        public bool SaveCategoriesOnExit { get; set; }
    }
}
