/*
 * Scans the Steam library folders for installed games, parses each appmanifest .acf file and picks
 * a likely game executable by scoring the candidate .exe files. Icons are cached as PNG files, and
 * the list of games is kept as JSON under the local application data folder. Everything is static:
 * _juegos is loaded from the JSON cache when the class is first used and is replaced by a full
 * rescan through RecargarDesdeSteam, which persists it with GuardarEnCache. ScanSemaphore keeps
 * scans from overlapping and CacheSemaphore guards the list and the cache files; callers that hold
 * both take ScanSemaphore first. Separate helpers test whether a game's process is running, scrape
 * the store search page and download the Web API app list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Web;
using Microsoft.UI.Dispatching;
using Microsoft.Win32;
using LandaBex.Models;
using LandaBex.Models.Steam;
using HtmlAgilityPack;
using ProcNs = System.Diagnostics.Process;
using Drawing = System.Drawing;
using UnicodeCategory = System.Globalization.UnicodeCategory;
using CharUnicodeInfo = System.Globalization.CharUnicodeInfo;
using System.Windows.Forms;

namespace Inutil_Launcher.helpers
{
    public static class SteamHelper
    {
        // Imports
        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

        /// <summary>
        /// Icons from ExtractIcon and PrivateExtractIcons arrive as native handles owned by the
        /// caller; the extraction methods clone each one into a managed Icon and then free the
        /// handle with DestroyIcon.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool DestroyIcon(IntPtr handle);

        /// <summary>
        /// Unlike ExtractIcon, this lets the caller request a specific pixel size; the return value
        /// is the number of icons extracted and the handle comes back through phicon.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int PrivateExtractIcons(string lpszFile, int nIconIndex, int cxIcon, int cyIcon,
            out IntPtr phicon, out int piconid, int nIcons, int flags);

        // Campos
        private static readonly string SteamCachePath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                         "Inutil_Launcher", "steam_cache.json");

        /// <summary>
        /// Scans and cache loads replace this whole list rather than editing it, so a reference
        /// obtained earlier through Juegos keeps pointing at the previous list.
        /// </summary>
        private static List<SteamGame> _juegos = new List<SteamGame>();

        // 🔹 Cache controlada por lock
        private static List<SteamAppInfo>? _steamAppCache;
        /// <summary>
        /// _steamAppCache holds the Web API app list once AsegurarSteamAppCacheAsync has downloaded
        /// it; _steamLock guards only its null check and its assignment.
        /// </summary>
        private static readonly object _steamLock = new();

        // 🔹 Semáforos nuevos
        private static readonly SemaphoreSlim CacheSemaphore = new(1, 1); // proteger _juegos + ficheros
        /// <summary>
        /// Whenever both semaphores are held, ScanSemaphore is taken before CacheSemaphore, as in
        /// RecargarDesdeSteam and BorrarCacheSteamAsync. Keeping that order stops two callers from
        /// each waiting on the other's semaphore. Neither semaphore is reentrant, so a method that
        /// holds one must not call a public method that waits on the same one.
        /// </summary>
        private static readonly SemaphoreSlim ScanSemaphore = new(1, 1);  // evitar escaneos simultáneos

        // 🔹 Carpeta para cache de iconos
        private static readonly string IconCacheDir =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                         "Inutil_Launcher", "icons", "steam");

        // 🔹 Exponer juegos
        public static IReadOnlyList<SteamGame> Juegos => _juegos;

        // 🔹 Evento
        public static event Action<SteamGame> JuegoEncontrado;

        // 🔹 Opciones JSON
        private static readonly JsonSerializerOptions CacheJsonOptions = new()
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };

        // Inicialización
        static SteamHelper()
        {
            // Runs when the class is first touched: it fills _juegos from the JSON cache, or
            // starts a full Steam scan when the file is missing or cannot be read.
            CargarDesdeCache();
        }

        // ==========================
        // 🔸 Métodos nuevos async
        // ==========================

        /// <summary>
        /// Actualiza en cache únicamente los campos manuales usando el estado del Dock.
        /// </summary>
        public static async Task ActualizarManualEnCacheAsync(Dictionary<string, bool> estadosDock)
        {
            // CacheSemaphore is held across the read, the rewrite and the in-memory update, so no
            // rescan or other writer can interleave with this read-modify-write of the cache file.
            await CacheSemaphore.WaitAsync();
            try
            {
                // Without a cache file nothing is written, and the in-memory list is also left
                // untouched because its update sits inside this branch.
                if (File.Exists(SteamCachePath))
                {
                    // Leer cache actual
                    var json = File.ReadAllText(SteamCachePath);
                    var juegos = JsonSerializer.Deserialize<List<JuegoBase>>(json, CacheJsonOptions) ?? new List<JuegoBase>();

                    // Actualizar solo el campo manual
                    foreach (var juego in juegos)
                    {
                        // The dock state is the inverse of the manual flag. An entry {"570": true}
                        // sets Manual to false for the game with that id, false sets it to true,
                        // and games missing from the dictionary keep their stored value.
                        if (estadosDock.TryGetValue(juego.IdPlataforma, out var isEnabled))
                            juego.Manual = !isEnabled;
                    }

                    // Guardar cache actualizada
                    var nuevoJson = JsonSerializer.Serialize(juegos, CacheJsonOptions);
                    // The file is written with CacheJsonOptions. Because those options read
                    // property names case-insensitively, later loads accept these names as well as
                    // the camelCase names that GuardarEnCache writes.
                    File.WriteAllText(SteamCachePath, nuevoJson);

                    // Actualizar también la lista en memoria (_juegos)
                    foreach (var juego in _juegos)
                    {
                        // In memory the games are keyed by AppId, which the loaders fill from the
                        // file's IdPlataforma, so both copies receive the same flags.
                        if (estadosDock.TryGetValue(juego.AppId, out var isEnabled))
                            juego.ManualChecked = !isEnabled;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; the finally block still releases the semaphore.
                Debug.WriteLine($"[SteamHelper] Error actualizando 'manual': {ex.Message}");
            }
            finally
            {
                CacheSemaphore.Release();
            }
        }

        public static void ActualizarManualEnCache(Dictionary<string, bool> estadosDock)
        {
            // Synchronous wrapper that blocks the calling thread until the asynchronous update has
            // finished.
            ActualizarManualEnCacheAsync(estadosDock).GetAwaiter().GetResult();
        }

        public static async Task RecargarDesdeSteam()
        {
            // Waits for any scan in progress, so a reload never overlaps
            // ObtenerJuegosInstaladosAsync or BorrarCacheSteamAsync.
            await ScanSemaphore.WaitAsync();
            try
            {
                // The scan runs before CacheSemaphore is taken, so readers and manual-flag updates
                // are not blocked during the slow disk walk and icon extraction; only the swap and
                // the save happen under the lock.
                var juegos = await ObtenerJuegosInstaladosCoreAsync();
                await CacheSemaphore.WaitAsync();
                try
                {
                    _juegos = juegos;
                    // GuardarEnCache serializes _juegos, so it must run after the assignment and
                    // while CacheSemaphore is still held.
                    GuardarEnCache();
                }
                finally
                {
                    CacheSemaphore.Release();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[SteamHelper] Error recargando Steam: {ex.Message}");
                // Rethrown after logging so that callers such as CargarDesdeCache see the failure.
                throw;
            }
            finally
            {
                ScanSemaphore.Release();
            }
        }


        public static async Task BorrarCacheSteamAsync(bool borrarIconos = true)
        {
            await ScanSemaphore.WaitAsync();
            try
            {
                await CacheSemaphore.WaitAsync();
                try
                {
                    // Clear empties the existing list object in place, so references handed out
                    // through Juegos become empty too, unlike a reload, which swaps in a new list.
                    _juegos.Clear();
                    if (File.Exists(SteamCachePath)) File.Delete(SteamCachePath);
                    // Icons are deleted only on request; when borrarIconos is false the PNG cache
                    // survives, and the next scan reuses any PNG that is not older than its
                    // executable.
                    if (borrarIconos && Directory.Exists(IconCacheDir))
                        Directory.Delete(IconCacheDir, recursive: true);
                }
                finally
                {
                    CacheSemaphore.Release();
                }
            }
            finally
            {
                ScanSemaphore.Release();
            }
        }

        /// <summary>
        /// Lee el cache JSON y devuelve la lista de juegos.
        /// No actualiza los SteamGame en memoria.
        /// </summary>
        public static List<SteamGame> ObtenerJuegosDesdeCache()
        {
            // Reads the file without taking CacheSemaphore and builds new SteamGame objects, so
            // the result is a detached copy. A missing file, null JSON, or any read or parse error
            // gives an empty list.
            try
            {
                if (!File.Exists(SteamCachePath))
                    return new List<SteamGame>();

                var json = File.ReadAllText(SteamCachePath);
                var juegos = JsonSerializer.Deserialize<List<JuegoBase>>(json, CacheJsonOptions);

                if (juegos == null)
                    return new List<SteamGame>();

                // Convertir JuegoBase -> SteamGame
                var steamJuegos = juegos.Select(j => new SteamGame
                {
                    AppId = j.IdPlataforma,
                    Name = j.Nombre,
                    ExePath = j.Ejecutable,
                    IconPath = j.IconPath,
                    InstallFullPath = j.CarpetaInstalacion,
                    LastUpdate = j.FechaInstalacion,
                    ManualChecked = j.Manual
                }).ToList();

                return steamJuegos;
            }
            catch
            {
                return new List<SteamGame>();
            }
        }


        /// <summary>
        /// Unlike ObtenerJuegosDesdeCache, this replaces _juegos itself. A missing file or any read
        /// or parse error leads to a rescan through RecargarDesdeSteam. If the rescan started from
        /// the missing-file branch throws, the catch block resets the list and scans once more, and
        /// a failure of that second scan propagates out of this method.
        /// </summary>
        public static async Task CargarDesdeCache()
        {
            try
            {
                if (File.Exists(SteamCachePath))
                {
                    var json = File.ReadAllText(SteamCachePath);
                    var juegos = JsonSerializer.Deserialize<List<JuegoBase>>(json, CacheJsonOptions) ?? new List<JuegoBase>();

                    // Actualiza la cache en memoria
                    _juegos = juegos.Select(j => new SteamGame
                    {
                        AppId = j.IdPlataforma,
                        Name = j.Nombre,
                        ExePath = j.Ejecutable,
                        IconPath = j.IconPath,
                        InstallFullPath = j.CarpetaInstalacion,
                        LastUpdate = j.FechaInstalacion,
                        ManualChecked = j.Manual
                    }).ToList();

                    Debug.WriteLine($"[SteamHelper] Cargados {_juegos.Count} juegos desde cache ✅");
                }
                else
                {
                    Debug.WriteLine("[SteamHelper] No existe cache, creando uno nuevo...");
                    await RecargarDesdeSteam();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("❌ Error cargando cache Steam: " + ex.Message);
                _juegos = new List<SteamGame>();
                await RecargarDesdeSteam();
            }
        }


        /// <summary>
        /// Its only caller, RecargarDesdeSteam, holds CacheSemaphore. The list is converted with
        /// ToJuegoBase and written with camelCase names, which loads still read because
        /// CacheJsonOptions matches property names case-insensitively.
        /// </summary>
        private static void GuardarEnCache()
        {
            try
            {
                // Asegurarse de que el directorio exista
                Directory.CreateDirectory(Path.GetDirectoryName(SteamCachePath)!);

                // Convertir SteamGame a JuegoBase
                var juegosBase = _juegos.Select(j => j.ToJuegoBase()).ToList();

                // Serializar con formato camelCase para escritura
                var json = JsonSerializer.Serialize(juegosBase, new JsonSerializerOptions
                {
                    WriteIndented = true,
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                });

                // Write failures are logged and swallowed, so a reload still succeeds in memory
                // while the file keeps its previous contents.
                File.WriteAllText(SteamCachePath, json);
                Debug.WriteLine($"[SteamHelper] Cache guardada ({juegosBase.Count} juegos).");
            }
            catch (Exception ex)
            {
                Debug.WriteLine("⚠️ Error guardando cache Steam: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds icon cache file names by lowercasing and dropping characters that are not allowed
        /// in a file name; on Windows "Game: Part II" becomes "game part ii".
        /// </summary>
        private static string Safe(string s)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(s.ToLowerInvariant().Where(c => !invalid.Contains(c)).ToArray());
        }

        /// <summary>
        /// Returns the icon for keyId. It reuses the PNG under IconCacheDir when that file is at
        /// least as new as the executable; otherwise it extracts the icon at size pixels and
        /// rewrites the PNG. Any error is logged and gives null.
        /// </summary>
        private static Drawing.Image? LoadIconFromCacheOrExtract(string exePath, string keyId, int size = 128)
        {
            try
            {
                Directory.CreateDirectory(IconCacheDir);
                // nombre de cache basado en appid o exe
                var cacheFile = Path.Combine(IconCacheDir, Safe(keyId) + ".png");

                if (File.Exists(cacheFile))
                {
                    // invalidar si el exe es más nuevo que el png
                    var exeTime = File.GetLastWriteTimeUtc(exePath);
                    var pngTime = File.GetLastWriteTimeUtc(cacheFile);
                    // A PNG written after the executable's last write is reused; an updated
                    // executable has a newer time and forces a fresh extraction.
                    if (pngTime >= exeTime)
                    {
                        // Lee como stream y clona para cerrar el handle
                        byte[] bytes = File.ReadAllBytes(cacheFile);
                        // Decoding from an in-memory copy and returning a clone keeps no handle
                        // open on the PNG, so the file can later be replaced or deleted while the
                        // image is in use.
                        using var ms = new MemoryStream(bytes);
                        using var tmp = Drawing.Image.FromStream(ms);
                        return (Drawing.Image)tmp.Clone();
                    }
                }

                // Extrae y guarda
                using var img = ExtraerIconoComoImageAltaCalidad(exePath, index: 0, size: size);
                if (img != null)
                {
                    // Saving to a .tmp file first and then moving it into place means an
                    // interrupted save never leaves a partial PNG under the final name.
                    var tmpFile = cacheFile + ".tmp";
                    img.Save(tmpFile, Drawing.Imaging.ImageFormat.Png);
                    if (File.Exists(cacheFile)) File.Delete(cacheFile);
                    File.Move(tmpFile, cacheFile);
                    return (Drawing.Image)img.Clone();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[SteamHelper] Cache icon error ({keyId}): {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Versión pública que protege con semáforo para evitar múltiples escaneos simultáneos.
        /// </summary>
        public static async Task<List<SteamGame>> ObtenerJuegosInstaladosAsync()
        {
            // Public scan entry point; it returns the games it finds without storing them in
            // _juegos or in the JSON cache.
            await ScanSemaphore.WaitAsync();
            try
            {
                return await ObtenerJuegosInstaladosCoreAsync();
            }
            finally
            {
                ScanSemaphore.Release();
            }
        }

        /// <summary>
        /// Lógica principal de escaneo, usada internamente por RecargarDesdeSteam.
        /// </summary>
        private static async Task<List<SteamGame>> ObtenerJuegosInstaladosCoreAsync()
        {
            // juegos and iconTasks are filled only from the single Task.Run body below and are
            // read after it has completed, so they need no locking.
            var juegos = new List<SteamGame>();
            var iconTasks = new List<Task>();

            // The registry, library and manifest reads run on the thread pool; when no Steam path
            // is found, the body returns at once and the result is an empty list.
            await Task.Run(() =>
            {
                var steamPath = ObtenerRutaSteam();
                if (string.IsNullOrEmpty(steamPath)) return;

                var librerias = ObtenerLibreriasSteam(steamPath);

                foreach (var lib in librerias)
                {
                    var steamAppsPath = Path.Combine(lib, "steamapps");
                    if (!Directory.Exists(steamAppsPath)) continue;

                    var acfFiles = Directory.GetFiles(steamAppsPath, "*.acf");

                    foreach (var acf in acfFiles)
                    {
                        var juego = ParsearAcf(acf);
                        // Manifests that fail to parse, and entries whose name contains
                        // Steamworks, are skipped.
                        if (juego == null || juego.Name.Contains("Steamworks", StringComparison.OrdinalIgnoreCase))
                            continue;

                        juego.LibraryPath = lib;

                        // Games live under <library>\steamapps\common\<installdir>; this full path
                        // must be set before BuscarExeJuego runs.
                        juego.InstallFullPath = Path.Combine(lib, "steamapps", "common", juego.InstallDir ?? "");

                        juego.ExePath = BuscarExeJuego(juego);

                        // Extraer icono como tarea en paralelo
                        var tarea = Task.Run(() =>
                        {
                            try
                            {
                                // Each icon is extracted on its own thread-pool task so the scan
                                // can go on; a game without an existing executable gets neither an
                                // Icono nor an IconPath.
                                if (!string.IsNullOrEmpty(juego.ExePath) && File.Exists(juego.ExePath))
                                {
                                    // The key is the AppId, or the sanitized name when there is no
                                    // AppId. IconPath is built the same way that
                                    // LoadIconFromCacheOrExtract names its file, so both point at
                                    // the same PNG.
                                    var id = juego.AppId ?? Safe(juego.Name);
                                    var cacheFile = Path.Combine(IconCacheDir, Safe(id) + ".png");
                                    juego.IconPath = cacheFile; // Guardar ruta física del icono

                                    juego.Icono = LoadIconFromCacheOrExtract(juego.ExePath, id, size: 128);

                                }
                            }
                            catch (Exception ex)
                            {
                                Debug.WriteLine($"⚠️ Error icono {juego.Name}: {ex.Message}");
                            }
                        });
                        iconTasks.Add(tarea);

                        juegos.Add(juego);
                        // Raised on the scanning thread-pool thread, once per game as it is found
                        // and possibly before its icon task has finished; subscribers that touch
                        // the UI must marshal to their own thread.
                        JuegoEncontrado?.Invoke(juego);
                    }
                }
            });

            // Esperar a que todos los iconos estén listos
            await Task.WhenAll(iconTasks);

            // Returned only after every icon task has finished, so Icono and IconPath are final;
            // icon errors were already caught inside the tasks.
            return juegos;
        }

        /// <summary>
        /// Reads SteamPath from HKCU\Software\Valve\Steam and returns null when the key or the
        /// value is absent.
        /// </summary>
        private static string? ObtenerRutaSteam()
        {
            using var regKey = Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam");
            return regKey?.GetValue("SteamPath")?.ToString();
        }

        /// <summary>
        /// Loose name match against the in-memory list: both sides are reduced by Limpia, and
        /// containment in either direction counts. So "Space Game" matches a game named "Space Game
        /// 2", because "spacegame" is contained in "spacegame2".
        /// </summary>
        public static bool JuegoInstalado(string nombreJuego)
        {
            if (string.IsNullOrWhiteSpace(nombreJuego)) return false;
            var buscado = Limpia(nombreJuego);
            return _juegos.Any(j =>
            {
                var normalizadoSteam = Limpia(j.Name);
                return normalizadoSteam.Contains(buscado) ||
                       buscado.Contains(normalizadoSteam);
            });
        }

        /// <summary>
        /// Returns the Steam folder itself plus every existing folder, not yet listed, on a "path"
        /// line of libraryfolders.vdf. If that file is absent, the result is empty and does not even
        /// include the Steam folder.
        /// </summary>
        private static List<string> ObtenerLibreriasSteam(string steamPath)
        {
            var libs = new List<string>();
            var vdfPath = Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");
            if (!File.Exists(vdfPath)) return libs;

            libs.Add(steamPath);
            var lines = File.ReadAllLines(vdfPath);
            foreach (var line in lines)
            {
                var trimmed = line.Trim();
                if (trimmed.StartsWith("\"path\""))
                {
                    // Searching from index 6 skips the six-character quoted key "path" and finds
                    // the opening quote of the value, and the last quote on the line closes it.
                    // For the line "path" "D:\\Games" this takes D:\\Games, and the doubled
                    // backslashes escaped in the file are then reduced to single ones.
                    int start = trimmed.IndexOf('"', 6);
                    int end = trimmed.LastIndexOf('"');
                    if (start != -1 && end > start)
                    {
                        var path = trimmed.Substring(start + 1, end - start - 1);
                        path = path.Replace(@"\\", @"\");
                        // Steam lists its own folder too ("0"), so a folder already listed is skipped
                        if (Directory.Exists(path) && !libs.Any(l => string.Equals(Path.GetFullPath(l).TrimEnd('\\', '/'), Path.GetFullPath(path).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))) libs.Add(path);
                    }
                }
            }

            return libs;
        }

        /// <summary>
        /// Extracts appid, name, installdir, buildid and LastUpdated from an appmanifest with
        /// regexes, taking the first match of each. Appid and name are required; the other fields
        /// become null when absent. Any read or parse error returns null.
        /// </summary>
        private static SteamGame? ParsearAcf(string acfPath)
        {
            try
            {
                var content = File.ReadAllText(acfPath);
                var appIdMatch = Regex.Match(content, "\"appid\"\\s*\"(\\d+)\"");
                var nameMatch = Regex.Match(content, "\"name\"\\s*\"(.+?)\"");
                var installDirMatch = Regex.Match(content, "\"installdir\"\\s*\"(.+?)\"");
                var buildIdMatch = Regex.Match(content, "\"buildid\"\\s*\"(\\d+)\"");
                var lastUpdatedMatch = Regex.Match(content, "\"LastUpdated\"\\s*\"(\\d+)\"");
                

                if (appIdMatch.Success && nameMatch.Success)
                {
                    var installDir = installDirMatch.Success ? installDirMatch.Groups[1].Value : null;

                    // LastUpdated holds Unix seconds; it is converted through DateTimeOffset and
                    // stored as the UTC clock time in a DateTime whose Kind is Unspecified.
                    var juego = new SteamGame
                    {
                        AppId = appIdMatch.Groups[1].Value,
                        Name = nameMatch.Groups[1].Value,
                        InstallDir = installDir,
                        BuildId = buildIdMatch.Success ? buildIdMatch.Groups[1].Value : null,
                        LastUpdate = lastUpdatedMatch.Success
                            ? DateTimeOffset.FromUnixTimeSeconds(long.Parse(lastUpdatedMatch.Groups[1].Value)).DateTime
                            : (DateTime?)null
                    };

                    // OJO: ahora no asignamos ExePath aquí porque todavía no sabemos la carpeta de instalación
                    return juego;
                }
            }
            catch { }

            return null;
        }

        public static bool EstaCorriendo(SteamGame juego)
        {
            return ComprobarSiEstaCorriendo(juego.Name, juego.InstallFullPath);
        }

        /// <summary>
        /// Returns true at the first process that passes either test; any failure while listing
        /// processes gives false.
        /// </summary>
        private static bool ComprobarSiEstaCorriendo(string nombreJuego, string installDir)
        {
            ProcNs[] procesos = Array.Empty<ProcNs>();
            try
            {
                procesos = ProcNs.GetProcesses();

                foreach (var proc in procesos)
                {
                    // The name test compares the normalized names whole, so a process named
                    // "spacegame" matches a game called "Space Game" but not "SpaceGame Deluxe";
                    // that one is found by the install-folder test below.
                    var procName = proc.ProcessName;

                    // Match por nombre
                    if (nombreJuego != null && NormalizarNombre(nombreJuego) == NormalizarNombre(procName))
                        return true;

                    // Match por ruta de instalación
                    if (!string.IsNullOrEmpty(installDir))
                    {
                        try
                        {
                            // MainModule throws for processes that this one cannot inspect, such
                            // as elevated processes or those of other users; the inner catch skips
                            // them.
                            var exePath = proc.MainModule?.FileName;
                            if (!string.IsNullOrEmpty(exePath) && exePath.StartsWith(installDir, StringComparison.OrdinalIgnoreCase))
                                return true;
                        }
                        catch { /* ignorar procesos sin acceso */ }
                    }
                }
            }
            catch { }
            finally
            {
                foreach (var proc in procesos) proc.Dispose();
            }

            return false;
        }


        // Extraer ícono
        public static Drawing.Icon? ExtraerIcono(string rutaExe, int index = 0)
        {
            // The native handle is cloned into a managed Icon before DestroyIcon frees it, so the
            // returned Icon stays valid; a zero handle gives null.
            var hIcon = ExtractIcon(IntPtr.Zero, rutaExe, index);
            if (hIcon == IntPtr.Zero) return null;
            var icon = (Drawing.Icon)Drawing.Icon.FromHandle(hIcon).Clone();
            DestroyIcon(hIcon);
            return icon;
        }

        /// <summary>
        /// Converts the icon to a Bitmap and returns a clone, so the caller owns an image that is
        /// independent of the disposed icon and bitmap.
        /// </summary>
        public static Drawing.Image? ExtraerIconoComoImage(string rutaExe, int index = 0)
        {
            var icon = ExtraerIcono(rutaExe, index);
            if (icon == null) return null;
            using (icon)
            using (var bmp = icon.ToBitmap())
                return (Drawing.Image)bmp.Clone();
        }

        /// <summary>
        /// Chooses the game's executable. It first tries &lt;InstallFullPath&gt;\&lt;Name&gt;.exe
        /// if that file exists and is not blacklisted; otherwise it takes the highest-scoring .exe
        /// under the install folder. Returns null when there is no install path, the folder is
        /// missing, nothing qualifies, or an error occurs.
        /// </summary>
        public static string? BuscarExeJuego(SteamGame? juego)
        {
            if (juego == null || string.IsNullOrWhiteSpace(juego.InstallFullPath))
                return null;

            try
            {
                var baseDir = juego.InstallFullPath;
                if (!Directory.Exists(baseDir)) return null;

                string gameNameNorm = NormalizarNombre(juego.Name);
                // Names are also compared in a form with Roman numerals turned into digits. The
                // conversion must run before NormalizarNombre, because the word boundaries it
                // relies on disappear once the spaces are removed; "Game III" gives "gameiii" and
                // "game3".
                string gameNoRomanNorm = NormalizarNombre(ConvertRomanToArabic(juego.Name));

                // 1) intento directo: {GameName}.exe en la raíz
                var directCandidate = Path.Combine(baseDir, juego.Name + ".exe");
                if (File.Exists(directCandidate) && !LooksLikeBlacklistedExe(directCandidate, gameNameNorm))
                    return directCandidate;

                // 2) enumerar .exe (recursivo, saltando carpetas de redistribuibles)
                var exes = EnumerateExesSafe(baseDir);

                // A strictly greater score is needed to replace the current best, so on ties the
                // executable enumerated first wins, and EnumerateExesSafe yields the root folder's
                // files before any subfolder's.
                string? best = null;
                double bestScore = double.NegativeInfinity;

                foreach (var exe in exes)
                {
                    // Worked score for the game "Game III": <install>\GameIII.exe of 60 MB, whose
                    // version info names the game, gets 100 (exact name) + 20 (depth 0) + 15
                    // (size) + 30 (version info) = 165. By contrast, bin\x64\game3_launcher.exe is
                    // dropped by the blacklist before it is scored.
                    double score = 0;
                    var fileName = Path.GetFileName(exe);
                    var fileNameNorm = NormalizarNombre(Path.GetFileNameWithoutExtension(exe));

                    // descartar rápido si es blacklisted
                    if (LooksLikeBlacklistedExe(exe, gameNameNorm)) continue;

                    // puntuación por coincidencia con nombre
                    if (fileNameNorm == gameNameNorm || fileNameNorm == gameNoRomanNorm) score += 100;
                    else if (fileNameNorm.StartsWith(gameNameNorm) || fileNameNorm.StartsWith(gameNoRomanNorm)) score += 60;
                    else if (fileNameNorm.Contains(gameNameNorm) || fileNameNorm.Contains(gameNoRomanNorm)) score += 40;

                    // bonus por cercanía (raíz > subcarpeta)
                    score += 20 - 5 * DepthFromRoot(baseDir, exe);

                    // tamaño: ejecutables más grandes tienen bonus
                    try
                    {
                        var fi = new FileInfo(exe);
                        var len = fi.Length;
                        // Size thresholds are exclusive: more than 50 MB adds 15, more than 10 MB
                        // adds 8, and an unreadable file gets no size bonus.
                        if (len > 50 * 1024 * 1024) score += 15; // >50MB
                        else if (len > 10 * 1024 * 1024) score += 8; // >10MB
                    }
                    catch { }

                    // bonus por version info (Product name / FileDescription)
                    try
                    {
                        var vi = FileVersionInfo.GetVersionInfo(exe);
                        // ProductName and FileDescription are joined before normalizing, so the
                        // game name may appear in either; a null field simply drops out of the
                        // concatenation.
                        var info = (vi.ProductName + " " + vi.FileDescription).Trim();
                        var infoNorm = NormalizarNombre(info);
                        if (!string.IsNullOrEmpty(infoNorm))
                        {
                            if (infoNorm.Contains(gameNameNorm) || infoNorm.Contains(gameNoRomanNorm)) score += 30;
                        }
                    }
                    catch { }

                    // finally evaluar
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = exe;
                    }
                }

                // 3) fallback grande en root: si no encontramos nada bueno, buscar exe grande en la raíz
                if (best == null)
                {
                    var largeRootExe = Directory.EnumerateFiles(baseDir, "*.exe", SearchOption.TopDirectoryOnly)
                        .Where(p => !LooksLikeBlacklistedExe(p, gameNameNorm))
                        .OrderByDescending(p => new FileInfo(p).Length)
                        .FirstOrDefault();

                    if (!string.IsNullOrEmpty(largeRootExe))
                        return largeRootExe;
                }

                return best;
            }
            catch (Exception ex)
            {
                // Errors are written to the console rather than to Debug output, and the method
                // returns null.
                Console.WriteLine($"❌ Error buscando .exe para '{juego?.Name}': {ex.Message}");
                return null;
            }
        }

        // ----------------- Nuevos helpers -----------------

        // Normaliza nombres: lower-case, remover acentos, dejar sólo letras/dígitos
        public static string NormalizarNombre(string s)
        {
            // Keeps only lowercase letters and digits after stripping accents, so "Éclair: Part 2"
            // becomes "eclairpart2"; blank input gives an empty string.
            if (string.IsNullOrWhiteSpace(s)) return string.Empty;

            // Normalize FormD to remove diacritics, then filter
            var normalized = s.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder(normalized.Length);
            foreach (var c in normalized)
            {
                var uc = CharUnicodeInfo.GetUnicodeCategory(c);
                // FormD decomposition splits an accented letter into its base letter and a
                // combining mark, so skipping the mark leaves the plain letter.
                if (uc == UnicodeCategory.NonSpacingMark) continue;
                var ch = char.ToLowerInvariant(c);
                if (char.IsLetterOrDigit(ch))
                    sb.Append(ch);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Runs synchronously over the current _juegos, searching for each executable again and
        /// setting Icono at 256 pixels; this path neither reads nor writes the PNG cache. A
        /// per-game error is logged and the loop moves on to the next game.
        /// </summary>
        public static void ExtraerIconosDeJuegos()
        {
            foreach (var juego in _juegos)
            {
                try
                {
                    var exePath = BuscarExeJuego(juego);
                    if (!string.IsNullOrEmpty(exePath))
                    {
                        juego.Icono = ExtraerIconoComoImageAltaCalidad(exePath, index: 0, size: 256);
                    }
                    if (File.Exists(exePath))
                    {
                        juego.Icono = ExtraerIconoComoImageAltaCalidad(exePath, index: 0, size: 256);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"❌ Error al extraer icono de '{juego.Name}': {ex.Message}");
                }
            }
        }

        // --- Métodos de icono de alta calidad ---
        public static Drawing.Icon? ExtraerIconoAltaCalidad(string rutaExe, int index = 0, int size = 256)
        {
            if (!File.Exists(rutaExe)) return null;

            // Esto retorna sólo ese icono, a la resolución solicitada .
            int hres = PrivateExtractIcons(rutaExe, index, size, size, out IntPtr hIcon, out int _, 1, 0);
            // A single icon (count 1) is requested at size × size pixels; a return of zero or
            // less, or no handle, means nothing was extracted and gives null.
            if (hres <= 0 || hIcon == IntPtr.Zero) return null;

            // Cloned before DestroyIcon frees the native handle, as in ExtraerIcono.
            var icon = (Drawing.Icon)Drawing.Icon.FromHandle(hIcon).Clone();
            DestroyIcon(hIcon);
            return icon;
        }

        /// <summary>
        /// Devuelve un System.Drawing.Image (Bitmap) con el icono a la resolución solicitada.
        /// </summary>
        public static Drawing.Image? ExtraerIconoComoImageAltaCalidad(string rutaExe, int index = 0, int size = 256)
        {
            var icon = ExtraerIconoAltaCalidad(rutaExe, index, size);
            if (icon == null) return null;
            using (icon)
            using (var bmp = icon.ToBitmap())
                return (Drawing.Image)bmp.Clone();
        }

        /// <summary>
        /// Scrapes the Steam store search page for nombre and returns at most five distinct games;
        /// network or HTTP errors from GetStringAsync reach the caller.
        /// </summary>
        public static async Task<List<SteamSearchResult>> BuscarSteamAppsFiltradasAsync(string nombre)
        {
            var url = $"https://store.steampowered.com/search/?term={Uri.EscapeDataString(nombre)}";
            using var http = new HttpClient();

            http.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (Windows NT 10.0; Win64; x64)");

            // 1️⃣ Descargar HTML
            var html = await http.GetStringAsync(url);

            // 2️⃣ Extraer resultados
            var results = new List<SteamSearchResult>();

            // Regex para capturar cada <a> con appid + nombre
            // Buscamos bloques tipo:
            // <a href="https://store.steampowered.com/app/3198283/FATAL_FURY_City_of_the_Wolves/" ... data-ds-appid="3198283">
            //    <span class="title">FATAL FURY™: City of the Wolves</span>
            var regex = new Regex(
                """
                data-ds-appid="(?<id>\d+)"[\s\S]*?<span class="title">(?<name>[^<]+)</span>
                """,
                RegexOptions.IgnoreCase);

            // Each match runs lazily from one data-ds-appid attribute to the next title span,
            // pairing an id with the title that follows it in the result markup.
            foreach (Match m in regex.Matches(html))
            {
                if (!int.TryParse(m.Groups["id"].Value, out var appId))
                    continue;

                // Titles are HTML-decoded so that entities become real characters before filtering
                // and sorting. The filter below matches whole words, case-insensitively, so
                // "Pack" drops "Map Pack" but not "Backpack Hero".
                string nameFound = WebUtility.HtmlDecode(m.Groups["name"].Value).Trim();

                // Filtrar DLC / Soundtracks
                if (Regex.IsMatch(nameFound, @"\bDLC\b", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(nameFound, @"\bSoundtrack\b", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(nameFound, @"\bOST\b", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(nameFound, @"\bPack\b", RegexOptions.IgnoreCase) ||
                    Regex.IsMatch(nameFound, @"\bBundle\b", RegexOptions.IgnoreCase))
                {
                    continue;
                }

                results.Add(new SteamSearchResult
                {
                    AppId = appId,
                    Name = nameFound
                });
            }

            // 3️⃣ Ordenar resultados (misma lógica avanzada)
            var normalized = nombre.Trim();

            // Duplicates by AppId keep their first occurrence. An exact, case-insensitive match of
            // the trimmed query ranks first (true sorts above false when descending), then shorter
            // titles, then alphabetical order; searching "space game" ranks "Space Game" above
            // "Space Game 2".
            return results
                .DistinctBy(r => r.AppId)             // evitar duplicados
                .OrderByDescending(r => r.Name.Equals(normalized, StringComparison.OrdinalIgnoreCase))
                .ThenBy(r => r.Name.Length)
                .ThenBy(r => r.Name)
                .Take(5)                      // TOP 5 final
                .ToList();
        }

        /// <summary>
        /// Downloads the full Steam app list once into _steamAppCache. The lock covers only the
        /// null check and the assignment, because await cannot appear inside a lock statement, so
        /// the download itself runs outside it.
        /// </summary>
        private static async Task AsegurarSteamAppCacheAsync()
        {
            if (_steamAppCache != null) return;

            lock (_steamLock)
            {
                if (_steamAppCache != null) return;
            }

            using var http = new HttpClient();
            http.DefaultRequestHeaders.UserAgent.ParseAdd("InutilLauncher/1.0 (+https://launcher.example)");

            SteamAppListResponse? data = null;

            // 1) Endpoint habitual en el mundo (más ligero)
            try
            {
                // Any failure of the v2 request or of its parsing falls back to v0002; a failure
                // there propagates to the caller.
                var resp = await http.GetAsync("https://api.steampowered.com/ISteamApps/GetAppList/v2/");
                resp.EnsureSuccessStatusCode();
                data = await resp.Content.ReadFromJsonAsync<SteamAppListResponse>();
            }
            catch
            {
                // 2) Fallback al endpoint público oficial (v0002)
                var resp = await http.GetAsync("https://api.steampowered.com/ISteamApps/GetAppList/v0002/");
                resp.EnsureSuccessStatusCode();
                data = await resp.Content.ReadFromJsonAsync<SteamAppListResponse>();
            }

            // An empty or malformed response becomes an InvalidOperationException instead of
            // leaving a null cache.
            if (data?.Applist?.Apps == null)
                throw new InvalidOperationException("No se pudo obtener la lista de apps de Steam");

            lock (_steamLock)
            {
                // Entries with blank names are dropped, and the remaining names are trimmed before
                // caching.
                _steamAppCache = data.Applist.Apps
                    .Where(a => !string.IsNullOrWhiteSpace(a.Name))
                    .Select(a => new SteamAppInfo
                    {
                        AppId = a.AppId,
                        Name = a.Name.Trim()
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Lowercases with the current culture and keeps only letters and digits. Unlike
        /// NormalizarNombre, it does not strip accents, so "é" survives; "Big-Game 2" becomes
        /// "biggame2".
        /// </summary>
        internal static string Limpia(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return string.Empty;
            return new string(s.ToLower().Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// Returns an empty sequence instead of throwing when Directory.EnumerateDirectories itself
        /// throws, so a directory walk can continue past that folder.
        /// </summary>
        internal static IEnumerable<string> SafeDirs(string d)
        {
            try { return Directory.EnumerateDirectories(d); }
            catch { return Array.Empty<string>(); }
        }

        internal static IEnumerable<string> SafeExes(string d)
        {
            try { return Directory.EnumerateFiles(d, "*.exe", SearchOption.TopDirectoryOnly); }
            catch { return Array.Empty<string>(); }
        }

        /// <summary>
        /// Counts separators in the path relative to baseDir: root\game.exe gives 0 and
        /// root\bin\x64\game.exe gives 2. BuscarExeJuego turns depth into a bonus of 20 - 5 ×
        /// depth, so these give 20 and 10, depth 4 gives 0, and depth 5 or more gives a penalty.
        /// </summary>
        internal static int DepthFromRoot(string baseDir, string path)
        {
            // profundidad relativa en número de separadoires dentro del path relativo
            var rel = path.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)
                ? path.Substring(baseDir.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                : path;
            return rel.Count(c => c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// The lowercased file name without its extension is rejected if it contains any token as a
        /// substring that the normalized game name lacks, so "GameLauncher" and "setup_x64" are both
        /// rejected, while "CrashRally" stays for the game "Crash Rally". It is also rejected if
        /// it normalizes to two characters or fewer, such as "ds".
        /// </summary>
        internal static bool LooksLikeBlacklistedExe(string exePath, string gameNameNorm)
        {
            var fn = Path.GetFileNameWithoutExtension(exePath).ToLowerInvariant();

            // lista de palabras que indican herramientas o vigilantes
            var blacklistTokens = new[] {
                "launcher", "install", "installer", "setup", "unins", "updater", "patch", "patcher",
                "config", "options", "tool", "tools", "editor", "benchmark", "server", "dedicated",
                "helper", "report", "reporter", "crash", "crashhandler", "steamerrorreporter", "steamservice",
                "cef", "unitycrashhandler", "vulkaninfo", "dxsetup", "vcredist", "opengl", "anticheat",
                "eac", "easyanticheat", "battleye", "belauncher"
            };

            // si contiene alguno de los tokens que no estén en el nombre del juego, se descarta
            if (blacklistTokens.Any(k => fn.Contains(k) && !gameNameNorm.Contains(k))) return true;

            var fnNorm = NormalizarNombre(fn);
            if (fnNorm.Length <= 2) return true; // exe demasiado corto -> sospechoso

            return false;
        }

        /// <summary>
        /// Turns whole-word Roman numerals into digits and lowercases the result, so "Game VII"
        /// becomes "game 7". Longer numerals come first in the map so that "viii" is replaced
        /// before "vii", "vi" or "ii" could match part of it. The \b boundaries leave letters
        /// inside words such as "vivid" unchanged.
        /// </summary>
        internal static string ConvertRomanToArabic(string name)
        {
            // Convertir numerales comunes a arábigos soporta casos sencillos (viii -> 8, vii -> 7)
            var map = new (string roman, string arabic)[] {
        ("viii","8"), ("vii","7"), ("vi","6"), ("iv","4"), ("iii","3"), ("ii","2"), ("ix","9"), ("x","10"), ("v","5")
        };
            var res = " " + name.ToLowerInvariant() + " ";
            foreach (var (roman, arabic) in map)
            {
                // reemplazar solo si rodeado por espacios o string bounds (evita reemplazar dentro de otras palabras)
                res = Regex.Replace(res, $@"\b{roman}\b", arabic, RegexOptions.IgnoreCase);
            }
            return res.Trim();
        }

        /// <summary>
        /// Lazy depth-first walk of baseDir that yields every .exe file. It skips, at any depth,
        /// each subfolder whose name is in skipDirs, comparing names without regard to case, and
        /// passes over folders that cannot be listed by way of SafeDirs and SafeExes.
        /// </summary>
        internal static IEnumerable<string> EnumerateExesSafe(string baseDir)
        {
            var toVisit = new Stack<string>();
            toVisit.Push(baseDir);

            // Carpetas a saltar (ejemplo: DirectX, vcredist, redists, common installers)
            var skipDirs = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
        "_CommonRedist", "CommonRedist", "Redist", "Redistributables", "DirectX", "DXRedist", "DotNet", "Support", "Prereq", "Prereqs", "VCRedist", "VC", "VC2015", "VC2019", "EasyAntiCheat", "BattlEye", "Tools", "Launcher", "Installers", "_Installer"
    };

            while (toVisit.Count > 0)
            {
                var dir = toVisit.Pop();
                // Subfolders are pushed before this folder's files are yielded, so the root's
                // executables come out first, and the stack then visits the most recently pushed
                // subfolder next.
                foreach (var subDir in SafeDirs(dir))
                {
                    var name = Path.GetFileName(subDir);
                    if (!skipDirs.Contains(name))
                        toVisit.Push(subDir);
                }

                foreach (var exe in SafeExes(dir))
                    yield return exe;
            }
        }

        /// <summary>
        /// Downloads the app list and falls back to v0002 only on an HttpRequestException; a
        /// missing applist.apps, a JSON error or a failure of the fallback request propagates to
        /// the caller.
        /// </summary>
        private static async Task<SteamAppListResponse> DescargarListaAppsSteamAsync()
        {
            using var http = new HttpClient();
            http.DefaultRequestHeaders.UserAgent.ParseAdd("InutilLauncher/1.0 (+https://launcher.example)");

            var urlV2 = "https://api.steampowered.com/ISteamApps/GetAppList/v2/";
            var urlV0002 = "https://api.steampowered.com/ISteamApps/GetAppList/v0002/";

            // 1) Endpoint v2
            try
            {
                var resp = await http.GetAsync(urlV2);
                resp.EnsureSuccessStatusCode();
                var data = await resp.Content.ReadFromJsonAsync<SteamAppListResponse>();
                if (data?.Applist?.Apps == null)
                    throw new InvalidOperationException("Steam devolvió JSON sin 'applist.apps' (v2).");
                return data;
            }
            catch (HttpRequestException)
            {
                // 2) Fallback al endpoint v0002
                var resp = await http.GetAsync(urlV0002);
                resp.EnsureSuccessStatusCode();
                var data = await resp.Content.ReadFromJsonAsync<SteamAppListResponse>();
                if (data?.Applist?.Apps == null)
                    throw new InvalidOperationException("Steam devolvió JSON sin 'applist.apps' (v0002).");
                return data;
            }
        }
    }
}
