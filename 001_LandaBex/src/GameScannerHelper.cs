/*
 * Scans a folder tree on a background thread for executables and drops any whose folder or
 * resolved name matches an exclusion word. It files the rest into a GameScannerResult according to
 * the total size of the folder holding each one. GetExeFilesSafe walks the directories lazily,
 * EscanearRutaAsync names and sizes each file as it arrives, and EsJuegoSeguro's size threshold
 * picks the category.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Streams;

public static class GameScannerHelper
{
    // ------------------------- CONFIG -------------------------
    private static readonly string[] PalabrasJuego = new[]
    {
        "steam","gog","epic","ubisoft","bethesda",
        "game","games","binaries","win64","content",
        "data","assets","shaders","pak"
    };

    private static readonly string[] LibreriasJuego = new[]
    {
        "steam_api.dll","d3d11.dll","d3d12.dll",
        "vulkan-1.dll","unityplayer.dll","ue4","ue5","cryengine"
    };

    /// <summary>
    /// Entries match as substrings of lowercased text, not whole words: "Observer" contains
    /// "server" and "Uninstall" contains "unins", so both are excluded.
    /// </summary>
    private static readonly string[] LibreriaExcluidos = new[]
    {
        "setup","installer","unins","bootstrap","dxsetup", "vcredist", "patch", "update", "gameunistaller","update","uninstal",
        "server","tool","registration","config","config.msi","temp","cache",
        "unityCrash", "unity", "microsoft", "mwmbuilder","vrageeditor",
        "launcher","updater","helper","support","crashreporter","report",
        "diagnostic","battleye","loader","sdk"
    };

    // ------------------------- HELPER -------------------------
    private static bool EsExcluido(string texto)
    {
        texto = texto.ToLower();
        return LibreriaExcluidos.Any(x => texto.Contains(x));
    }

    /// <summary>
    /// Walks the tree depth first with an explicit stack, yielding each directory's executables
    /// before any of its subfolders is read. Subfolders with excluded names are never pushed, which
    /// prunes their whole subtree, but the root itself is not checked. If a folder's files can't be
    /// listed, its subfolders are still visited; if its subfolders can't be listed, that branch
    /// simply ends.
    /// </summary>
    private static IEnumerable<string> GetExeFilesSafe(string root)
    {
        var stack = new Stack<string>();
        stack.Push(root);

        while (stack.Count > 0)
        {
            var dir = stack.Pop();

            // LEER ARCHIVOS
            string[] files = Array.Empty<string>();
            try { files = Directory.GetFiles(dir, "*.exe", SearchOption.TopDirectoryOnly); }
            catch { }

            foreach (var f in files)
                yield return f;

            // LEER CARPETAS
            string[] dirs = Array.Empty<string>();
            try { dirs = Directory.GetDirectories(dir); }
            catch { continue; }

            foreach (var d in dirs)
            {
                var name = Path.GetFileName(d).ToLower();

                if (EsExcluido(name))
                    continue;

                stack.Push(d);
            }
        }
    }
    private static bool NombreContieneExcluido(string titulo)
    {
        if (string.IsNullOrWhiteSpace(titulo)) return false;
        titulo = titulo.ToLower();
        return LibreriaExcluidos.Any(x => titulo.Contains(x));
    }

    // ------------------------- HELPER -------------------------
    public static async Task<GameScannerResult> EscanearRutaAsync(string rutaBase)
    {
        // Task.Run keeps the blocking directory walk and the size sums off the calling thread.
        return await Task.Run(() =>
        {
            var res = new GameScannerResult();

            // A missing path yields an empty result rather than an exception.
            if (!Directory.Exists(rutaBase))
                return res;

            var exeFiles = GetExeFilesSafe(rutaBase);

            foreach (var f in exeFiles)
            {
                try
                {
                    // The name falls back from product name to file description, then to the file
                    // name without its extension, then to the folder name. For example, an exe
                    // with no version data named Game.exe becomes Game.
                    var info = FileVersionInfo.GetVersionInfo(f);
                    string nombre = info.ProductName;

                    if (string.IsNullOrWhiteSpace(nombre))
                        nombre = info.FileDescription;

                    if (string.IsNullOrWhiteSpace(nombre))
                        nombre = Path.GetFileNameWithoutExtension(f);

                    if (string.IsNullOrWhiteSpace(nombre))
                    {
                        var dir = new DirectoryInfo(Path.GetDirectoryName(f)!);
                        nombre = dir.Name;
                    }

                    // 🚨 FILTRO TEMPRANO
                    if (NombreContieneExcluido(nombre))
                    {
                        continue; // ❌ NO lo cataloga
                    }

                    string carpeta = Path.GetDirectoryName(f)!;
                    // Each executable re-sums its own folder, so three executables in one folder
                    // cost three full recursive sums.
                    long size = ObtenerTamanoCarpeta(carpeta);

                    bool esJuego = EsJuegoSeguro(carpeta, f, size);
                    bool esDudoso = EsDudoso(carpeta, f);

                    var candidato = new GameCandidate
                    {
                        Nombre = nombre,
                        Executable = f,
                        RutaCarpeta = carpeta,
                        TamanoCarpeta = size,
                        TipoDeteccion = esJuego ? "Seguro" :
                                        esDudoso ? "Dudoso" : "App"
                    };

                    if (esJuego) res.JuegosDetectados.Add(candidato);
                    else if (esDudoso) res.Dudosos.Add(candidato);
                    else res.Aplicaciones.Add(candidato);
                }
                catch
                {
                    // Para no romper todo si falla uno
                }
            }

            return res;
        });
    }

    private static long ObtenerTamanoCarpeta(string ruta)
    {
        try
        {
            // AttributesToSkip = 0 also counts hidden and system files, which the default options
            // skip. Unreadable files count as 0 bytes, and any other failure returns 0 for the
            // whole folder.
            var opciones = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 };
            return Directory.EnumerateFiles(ruta, "*", opciones)
                            .Sum(f => { try { return new FileInfo(f).Length; } catch { return 0L; } });
        }
        catch { return 0; }
    }
    /// <summary>
    /// Converts the executable's associated icon to PNG in memory and loads it into a XAML image; a
    /// missing icon or any failure returns null.
    /// </summary>
    public static BitmapImage ExtraerIconoEnMemoria(string exePath)
    {
        try
        {
            using var icono = System.Drawing.Icon.ExtractAssociatedIcon(exePath);
            if (icono == null) return null;

            using var bmp = icono.ToBitmap();
            using var ms = new MemoryStream();

            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the stream positioned at its end, so it is rewound before the image
            // reads it.
            ms.Seek(0, SeekOrigin.Begin);

            var image = new BitmapImage();
            image.SetSource(ms.AsRandomAccessStream());

            return image;
        }
        catch { return null; }
    }
    private static bool EsJuegoSeguro(string carpeta, string exe, long tamano)
    {
        // The threshold is strictly above 50,000,000 bytes: a 60,000,000-byte folder counts as a
        // game, while one of exactly 50,000,000 bytes does not.
        return tamano > 50_000_000;
    }

    private static bool EsDudoso(string carpeta, string exe)
    {
        return true;
    }
}
