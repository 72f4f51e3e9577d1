/*
 * Installs and starts a game client in a folder under the user's roaming application data.
 * DescargarClienteAsync and DescargarTraduccionAsync each try their mirror list in order and pass
 * each attempt to DescargarYExtraerZipAsync. That method streams the archive to a temp file,
 * reports progress through the dispatcher, and extracts it into the install folder, with
 * RutaDentroDe resolving every target path. ObtenerEstado reads the outcome back from disk by
 * checking for Wow.exe and Data/esES. LanzarWoW then writes realmlist.wtf and starts the
 * executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Linq;
using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;

namespace LandaBex.Helpers.Juegos.Warcraft
{
    public class WoWTBCLauncherHelper
    {
        private readonly TextBlock _labelInfo;
        private readonly ProgressBar _progressBar;
        /// <summary>
        /// The label and progress bar must be touched on their owning thread. The async methods
        /// reach them only through this dispatcher, since their work continues off that thread.
        /// </summary>
        private readonly DispatcherQueue _dispatcher;
        /// <summary>
        /// Fixed install root: "&lt;roaming AppData&gt;\.WoWTBC". Every path in this class, for
        /// checks, extraction and launch, is built from it.
        /// </summary>
        private readonly string _instalacionPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".WoWTBC");

        /// <summary>
        /// Mirrors are tried strictly in array order. The first one whose download and extraction
        /// both succeed ends the search.
        /// </summary>
        private readonly Uri[] _urlsCliente = new[]
        {
            new Uri("https://cdn.wowlibrary.com/clients/TBC-2.4.3.8606-enGB-Repack.zip"),
            new Uri("https://proxy.opiums.eu/v/WoW%202.4.3.rar"),
            new Uri("https://gamehub.example/files/WowTBC_Client.zip"),
            new Uri("http://203.0.113.57/WowTBC_Client.zip")
        };

        /// <summary>
        /// These archives are expected to hold an esES folder at their root. Only entries under
        /// that folder are extracted.
        /// </summary>
        private readonly Uri[] _urlsTraduccion = new[]
        {
            new Uri("https://drive.usercontent.google.com/download?id=YOUR_FILE_ID&export=download&authuser=0&confirm=t&uuid=YOUR_UUID&at=YOUR_ACCESS_TOKEN"),
            new Uri("https://gamehub.example/files/TBCesES.zip"),
            new Uri("http://203.0.113.57/TBCesES.zip")
        };

        public WoWTBCLauncherHelper(TextBlock labelInfo, ProgressBar progressBar, DispatcherQueue dispatcher)
        {
            _labelInfo = labelInfo;
            _progressBar = progressBar;
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Result of ObtenerEstado. It is derived purely from files on disk, so nothing is cached
        /// between calls.
        /// </summary>
        public enum EstadoWoW
        {
            NoInstalado,
            FaltaTraduccion,
            InstaladoCompleto
        }

        // --- Comprobación conjunta ---
        public EstadoWoW ObtenerEstado()
        {
            string wowExe = Path.Combine(_instalacionPath, "Wow.exe");
            string dataEsES = Path.Combine(_instalacionPath, "Data", "esES");

            // The executable is checked first, so a folder holding only Data/esES still reports
            // NoInstalado.
            if (!File.Exists(wowExe))
                return EstadoWoW.NoInstalado;

            if (!Directory.Exists(dataEsES))
                return EstadoWoW.FaltaTraduccion;

            return EstadoWoW.InstaladoCompleto;
        }

        // --- Descargar WoW TBC ---
        public async Task DescargarClienteAsync()
        {
            // Each failed mirror leaves its own error on the label, which the "probando siguiente"
            // message then replaces.
            foreach (var url in _urlsCliente)
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = $"⬇️ Intentando descarga desde {url.Host}...";
                    _progressBar.Visibility = Visibility.Visible;
                });

                // Every attempt reuses the same temp file name. The helper opens it with
                // FileMode.Create, so a partial file from a failed mirror is overwritten rather
                // than appended to.
                bool exito = await DescargarYExtraerZipAsync(url, Path.Combine(Path.GetTempPath(), "WoWTBC_Client.zip"),
                                                             _instalacionPath, detectarWowExe: true);

                if (exito)
                {
                    await _dispatcher.EnqueueAsync(() =>
                    {
                        _labelInfo.Text = "✅ WoW TBC instalado correctamente.";
                        _progressBar.Visibility = Visibility.Visible;
                    });
                    return;
                }

                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = $"⚠️ Falló la descarga desde {url.Host}, probando siguiente...";
                });
            }

            // Reached only when every mirror returned false.
            await _dispatcher.EnqueueAsync(() =>
            {
                _labelInfo.Text = "❌ No se pudo descargar el cliente desde ningún servidor.";
                _progressBar.Visibility = Visibility.Visible;
            });
        }

        // --- Descargar Traducción ---
        public async Task DescargarTraduccionAsync()
        {
            foreach (var url in _urlsTraduccion)
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = $"⬇️ Intentando descarga de traducción desde {url.Host}...";
                    _progressBar.Visibility = Visibility.Visible;
                });

                // Extracting into Data means the archive's esES/ entries end up in Data/esES, the
                // folder ObtenerEstado checks for FaltaTraduccion.
                bool exito = await DescargarYExtraerZipAsync(url, Path.Combine(Path.GetTempPath(), "WoWTBC_Traduccion.zip"),
                                                             Path.Combine(_instalacionPath, "Data"), detectarWowExe: false);

                if (exito)
                {
                    await _dispatcher.EnqueueAsync(() =>
                    {
                        _labelInfo.Text = "✅ Traducción instalada correctamente.";
                        _progressBar.Visibility = Visibility.Visible;
                    });
                    return;
                }

                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = $"⚠️ Falló la descarga de traducción desde {url.Host}, probando siguiente...";
                });
            }

            await _dispatcher.EnqueueAsync(() =>
            {
                _labelInfo.Text = "❌ No se pudo descargar la traducción desde ningún servidor.";
                _progressBar.Visibility = Visibility.Visible;
            });
        }

        // --- Método auxiliar con extracción "aplanada" ---
        private async Task<bool> DescargarYExtraerZipAsync(Uri url, string zipPath, string destino, bool detectarWowExe)
        {
            try
            {
                // ResponseHeadersRead returns as soon as headers arrive, so the body is streamed
                // in 8 KB chunks instead of being buffered in memory.
                using var client = new HttpClient();
                using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                // A non-success status throws here. The catch below turns that into false, and the
                // caller moves on to the next mirror.
                response.EnsureSuccessStatusCode();

                // Set to -1 when the server sends no Content-Length. Percentage and ETA then stay
                // at 0 and "--:--".
                var total = response.Content.Headers.ContentLength ?? -1L;

                // Descargar
                using (var stream = await response.Content.ReadAsStreamAsync())
                using (var fs = new FileStream(zipPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    var buffer = new byte[8192];
                    long totalRead = 0;
                    int read;

                    // sw measures the whole download for average speed. uiTimer only limits label
                    // updates to about one per second.
                    var sw = System.Diagnostics.Stopwatch.StartNew();
                    var uiTimer = System.Diagnostics.Stopwatch.StartNew();

                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await fs.WriteAsync(buffer, 0, read);
                        totalRead += read;

                        if (uiTimer.ElapsedMilliseconds > 1000)
                        {
                            double mbDesc = totalRead / 1024.0 / 1024.0;
                            double mbTot = total > 0 ? total / 1024.0 / 1024.0 : -1;
                            double vel = mbDesc / sw.Elapsed.TotalSeconds;
                            // Seconds left = remaining MB / average MB/s. For example, 1000 MB of
                            // 2000 MB after 100 s gives 10 MB/s and 100 s left.
                            double eta = (vel > 0 && mbTot > 0) ? (mbTot - mbDesc) / vel : -1;
                            // Times of an hour or more get an hours prefix: 3725 s becomes
                            // "01:02:05", while 125 s becomes "02:05".
                            string etaTxt = eta > 0 ? (eta >= 3600
                                ? $@"{(long)(eta / 3600):00}:{TimeSpan.FromSeconds(eta):mm\:ss}"
                                : TimeSpan.FromSeconds(eta).ToString(@"mm\:ss")) : "--:--";
                        // Multiplying before dividing keeps the integer math exact. For example,
                        // 512 MB read of 2048 MB gives 25.
                        int progress = total > 0 ? (int)((totalRead * 100) / total) : 0;

                        // The values are captured locals, so the UI lambda does not read the
                        // loop's changing totals.
                        await _dispatcher.EnqueueAsync(() =>
                        {
                            _progressBar.Value = progress;
                            _labelInfo.Text = $"⬇️ {mbDesc:F0}/{mbTot:F0} MB ({progress}%) - Vel: {vel:F2} MB/s - ETA: {etaTxt}";
                        });

                            uiTimer.Restart();
                        }
                    }
                }

                // Extraer
                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = "📦 Descomprimiendo...";
                    _progressBar.IsIndeterminate = true;
                });

                // Reads from the file just written, after its stream was closed by the using block
                // above.
                using var archive = ZipFile.OpenRead(zipPath);

                if (detectarWowExe)
                {
                    // The package may wrap the client in extra folders. The first entry ending in
                    // Wow.exe, in any letter case, marks the client root, and a package without
                    // one counts as a failed attempt.
                    var wowEntry = archive.Entries.FirstOrDefault(e => e.FullName.EndsWith("Wow.exe", StringComparison.OrdinalIgnoreCase));
                    if (wowEntry == null) throw new Exception("No se encontró Wow.exe en el paquete.");

                    // For example, "Repack/Client/Wow.exe" gives "Repack/Client". Backslashes are
                    // turned into '/' so the prefix can match zip entry names.
                    string baseFolder = Path.GetDirectoryName(wowEntry.FullName)?.Replace('\\', '/');

                    foreach (var entry in archive.Entries)
                    {
                        string relative = entry.FullName;
                        // "Repack/Client/Data/common.MPQ" becomes "Data/common.MPQ". Entries
                        // outside the root prefix keep their full name.
                        if (!string.IsNullOrEmpty(baseFolder) && relative.StartsWith(baseFolder))
                            relative = relative.Substring(baseFolder.Length).TrimStart('/', '\\');
                        // The root folder's own entry reduces to an empty string and is skipped.
                        if (string.IsNullOrWhiteSpace(relative)) continue;

                        string dest = RutaDentroDe(destino, relative);
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        // Directory entries have an empty Name, so they only create folders.
                        if (!string.IsNullOrEmpty(entry.Name)) entry.ExtractToFile(dest, true);
                    }
                }
                else
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Entries with an empty Name are directories. The folders they imply are
                        // created from file paths below.
                        if (string.IsNullOrEmpty(entry.Name)) continue;

                        // Both separators are accepted because archives may store either. Anything
                        // outside esES at the root is ignored.
                        if (!entry.FullName.StartsWith("esES/", StringComparison.OrdinalIgnoreCase) &&
                            !entry.FullName.StartsWith("esES\\", StringComparison.OrdinalIgnoreCase))
                            continue;

                        var dest = RutaDentroDe(destino, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(dest));
                        entry.ExtractToFile(dest, overwrite: true);
                    }
                }

                File.Delete(zipPath);

                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility= Visibility.Visible;
                });

                return true;
            }
            catch (Exception ex)
            {
                // Any exception lands here and turns into false, including HTTP, I/O, a missing
                // Wow.exe, or RutaDentroDe rejecting a path. The message stays visible only until
                // the caller writes its own status.
                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = "❌ Error: " + ex.Message;
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility = Visibility.Visible;
                });
                return false;
            }
        }

        /// <summary>
        /// Returns the absolute path of relativa under destino, or throws IOException if the
        /// resolved path leaves destino.
        /// </summary>
        private static string RutaDentroDe(string destino, string relativa)
        {
            string baseFull = Path.GetFullPath(destino);
            // The trailing separator stops a sibling folder sharing the prefix, such as "Data2"
            // next to "Data", from passing the check.
            string baseConSep = Path.EndsInDirectorySeparator(baseFull) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            // GetFullPath collapses ".." segments. For example, "esES/../../x.dll" resolves above
            // destino and is rejected below.
            string full = Path.GetFullPath(Path.Combine(baseFull, relativa));
            if (!full.StartsWith(baseConSep, StringComparison.OrdinalIgnoreCase))
                throw new IOException("La entrada del paquete queda fuera de la carpeta de destino: " + relativa);
            return full;
        }

        // --- Lanzar WoW ---
        public void LanzarWoW()
        {
            try
            {
                // Runs synchronously and sets the label directly, not through _dispatcher, so it
                // must be called on the thread that owns the controls.
                string wowExe = Path.Combine(_instalacionPath, "Wow.exe");
                if (!File.Exists(wowExe))
                {
                    _labelInfo.Text = "❌ No se encontró Wow.exe. Instala primero el cliente.";
                    return;
                }

                // Crea o sobreescribe realmlist.wtf
                string realmlistPath = Path.Combine(_instalacionPath, "realmlist.wtf");
                // Rewritten on every launch, so any edits to realmlist.wtf are replaced before the
                // client starts.
                File.WriteAllText(realmlistPath, "set realmlist gamehub.example");

                // Lanzar Wow.exe
                var startInfo = new ProcessStartInfo
                {
                    FileName = wowExe,
                    WorkingDirectory = _instalacionPath,
                    UseShellExecute = true
                };
                // The working directory is the install folder where realmlist.wtf was just
                // written. Failures to start are reported by the catch below.
                Process.Start(startInfo);

                _labelInfo.Text = "🚀 WoW TBC lanzado correctamente.";
            }
            catch (Exception ex)
            {
                _labelInfo.Text = "❌ Error al lanzar WoW TBC: " + ex.Message;
            }
        }
    }
}
