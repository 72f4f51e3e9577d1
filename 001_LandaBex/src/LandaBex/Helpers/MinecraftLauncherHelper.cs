/*
 * Installs, checks, launches and removes Minecraft clients under the user's AppData folder, using
 * CmlLib for vanilla and NeoForge installs and reporting each step through a TextBlock and
 * ProgressBar updated via the DispatcherQueue. There are two paths. The parameterised client
 * methods (ObtenerDirectorioCliente, InstalarCliente*Async, LanzarClienteAsync,
 * ClienteVersionInstalado) work on any game folder. InstalarMinecraft and LanzarMinecraft run a
 * fixed pipeline on the default .minecraft folder, driven by the version fields. That pipeline
 * downloads Java when it is missing, installs vanilla and then NeoForge, and replaces the mods
 * folder from a zip. At launch it scans resource packs, watches that folder while the game runs,
 * and patches the CustomSkinLoader config to use a local skin. The label and bar are shared
 * instance state that the install methods replace with the controls they receive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.WinUI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using CmlLib.Core;
using CmlLib.Core.Auth;
using CmlLib.Core.Installer.Forge;
using CmlLib.Core.Installer.Forge.Versions;
using CmlLib.Core.Installers;
using CmlLib.Core.ProcessBuilder;
using CmlLib.Core.VersionMetadata;
using WinIU3_Dalletro_Launcher.Services.Info;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaBex.Helpers
{
    /// <summary>
    /// One instance holds the UI targets and the resolved Java path. Most control updates go
    /// through _dispatcher, so awaited methods can resume on pool threads. Dialogs take their
    /// XamlRoot from _labelInfo, so that label must belong to a loaded page before a dialog can
    /// appear.
    /// </summary>
    public class MinecraftLauncherHelper
    {
        /// <summary>
        /// Set by the constructor and overwritten by each install method with the TextBlock it
        /// receives, so later messages land on the most recently supplied label.
        /// </summary>
        private TextBlock _labelInfo;
        /// <summary>
        /// Full path of java.exe under .minecraft/java, or empty when ObtenerRutaJava finds none.
        /// It is passed as JavaPath to the NeoForge installer and to LanzarMinecraft's launch
        /// options.
        /// </summary>
        private string _rutaJava = "";
        /// <summary>
        /// Null until InstalarClienteVanillaAsync, InstalarClienteNeoForgeAsync or
        /// InstalarMinecraft assigns it. DescargarJavaAsync and InstalarMinecraftVanilla use it
        /// without a check, so one of those methods must run first.
        /// </summary>
        private ProgressBar _progressBar;
        /// <summary>
        /// UI-thread queue through which control updates are marshalled after awaits or from
        /// progress callbacks.
        /// </summary>
        private readonly DispatcherQueue _dispatcher;
        
        /// <summary>
        /// Defaults for the fixed pipeline. LanzarMinecraft builds the profile id
        /// neoforge-&lt;_versionNeoForge&gt;, and the mods zip name is built from the same value.
        /// </summary>
        private string _versionMinecraft = "1.21.4";
        private string _versionNeoForge = "21.4.147";
        public string VersionMinecraft => _versionMinecraft;
        public string VersionNeoForge => _versionNeoForge;
        /// <summary>
        /// Folder name expected at the top of the Java archive. ObtenerRutaJava and
        /// DescargarJavaAsync both look for java/&lt;this&gt;/bin/java.exe, so the value must match
        /// the archive's layout.
        /// </summary>
        private readonly string _versionJava = "jdk-21.0.7+6";

        /// <summary>
        /// Archive that DescargarJavaAsync downloads when that java.exe is absent.
        /// </summary>
        private readonly string _urlZipJava = "https://game-server.example/files/OpenJDK21U-jdk_x64_windows_hotspot_21.0.7_6.zip";

        /// <summary>
        /// Resolves any already-extracted Java immediately, so _rutaJava is filled before the first
        /// launch. The progress bar is not known yet and stays null.
        /// </summary>
        public MinecraftLauncherHelper(TextBlock labelInfo, DispatcherQueue dispatcher)
        {
            _labelInfo = labelInfo;
            _dispatcher = dispatcher;
            ObtenerRutaJava();
        }

        /// <summary>
        /// Builds the offline player name from the session gamertag, or Jugador when there is no
        /// user or gamertag. Only ASCII letters, digits and underscores are kept, cut to 16
        /// characters. For example, 'Año Nuevo-2024!' becomes 'AoNuevo2024'.
        /// </summary>
        public static string GetOfflineMinecraftUsername()
        {
            var gamertag = Session.Usuario?.Gamertag ?? "Jugador";
            var safeName = new string(gamertag.Where(character => char.IsAsciiLetterOrDigit(character) || character == '_').Take(16).ToArray());
            // A gamertag made only of dropped characters leaves an empty string here and falls
            // back to Jugador.
            return string.IsNullOrWhiteSpace(safeName) ? "Jugador" : safeName;
        }
        /// <summary>
        /// Makes sure the default .minecraft folder exists and is readable. A missing folder is
        /// created, and an existing one is probed with GetFiles. An IOException from that probe
        /// deletes the whole folder recursively and recreates it empty. An access denial only
        /// writes a console hint and leaves the folder as it is.
        /// </summary>
        private static void ValidarCarpetaMinecraft()
        {
            string ruta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");

            try
            {
                if (!Directory.Exists(ruta))
                {
                    // Si no existe, crearla
                    Directory.CreateDirectory(ruta);
                }
                else
                {
                    // Si existe, intentar acceder al contenido
                    string[] archivos = Directory.GetFiles(ruta);
                }
            }
            catch (IOException)
            {
                // La carpeta existe pero está corrupta o inaccesible → eliminar y recrear
                Directory.Delete(ruta, true);
                Directory.CreateDirectory(ruta);
            }
            catch (UnauthorizedAccessException)
            {
                Console.WriteLine("No se puede acceder a la carpeta Minecraft. Ejecuta el launcher como administrador.\"");
            }
        }
        
        /// <summary>
        /// Treats the default install as complete only when .minecraft, its launcher_profiles.json,
        /// a mods folder and at least one top-level .jar in mods all exist. The first missing piece
        /// returns false, as does any exception. Nothing is awaited, so the checks run
        /// synchronously on the caller's thread.
        /// </summary>
        public async Task<bool> InstalacionCompletaMinecraft()
        {
            try
            {
                string rutaMinecraft = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");

                // 1. ¿Existe la carpeta .minecraft?
                if (!Directory.Exists(rutaMinecraft))
                    return false;

                // 2. ¿Existe launcher_profiles.json?
                string launcherProfiles = Path.Combine(rutaMinecraft, "launcher_profiles.json");
                if (!File.Exists(launcherProfiles))
                    return false;

                // 3. ¿Existe la carpeta mods?
                string rutaMods = Path.Combine(rutaMinecraft, "mods");
                if (!Directory.Exists(rutaMods))
                    return false;

                // 4. ¿Hay mods dentro?
                string[] mods = Directory.GetFiles(rutaMods, "*.jar", SearchOption.TopDirectoryOnly);
                if (mods.Length == 0)
                    return false;

                return true; // ✅ Todo correcto
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠️ Error comprobando instalación: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true when any .jar file exists at any depth under .minecraft/versions, whatever
        /// version it belongs to. The scan is synchronous and its result is wrapped in an already
        /// completed Task.
        /// </summary>
        public Task<bool> MinecraftInstalado()
        {
            string versionesPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ".minecraft", "versions");

            bool instalado = Directory.Exists(versionesPath) &&
                             Directory.EnumerateFiles(versionesPath, "*.jar", SearchOption.AllDirectories).Any();

            return Task.FromResult(instalado);
        }
        
        /// <summary>
        /// Deletes a folder tree while logging progress to the console. All paths are listed up
        /// front. Files are set to Normal and deleted one by one, then folders in reverse listing
        /// order, then the root; each failure is logged and skipped. Returns false when the root
        /// was missing at the start, otherwise whether the root is gone at the end.
        /// </summary>
        public async Task<bool> BorrarCarpetaProgresivamenteAsync(string rutaObjetivo)
{
    try
    {
        if (!Directory.Exists(rutaObjetivo))
            return false;

        // 1. Archivos y carpetas totales
        string[] archivos = Directory.GetFiles(rutaObjetivo, "*", SearchOption.AllDirectories);
        string[] carpetas = Directory.GetDirectories(rutaObjetivo, "*", SearchOption.AllDirectories);

        // The counter covers files and folders together. With 40 files and 5 folders, the file
        // pass logs at 20 and 40. The folder pass then counts 41 to 45, never reaches a multiple
        // of 10, and logs nothing.
        int totalElementos = archivos.Length + carpetas.Length;
        int contador = 0;

        Console.WriteLine($"🧹 Iniciando eliminación progresiva de: {rutaObjetivo}");
        Console.WriteLine($"Total de elementos: {totalElementos}");

        // 2. Borrar archivos
        foreach (string archivo in archivos)
        {
            try
            {
                // Clearing the attributes first lets read-only files be deleted, which File.Delete
                // refuses otherwise.
                File.SetAttributes(archivo, FileAttributes.Normal);
                File.Delete(archivo);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠️ No se pudo eliminar archivo: {archivo} → {ex.Message}");
            }

            contador++;
            if (contador % 20 == 0)
                Console.WriteLine($"🧹 Eliminando archivos... ({contador}/{totalElementos})");
        }

        // 3. Borrar carpetas de abajo hacia arriba (para no dar error por no vacías)
        foreach (string carpeta in carpetas.Reverse())
        {
            try
            {
                // This delete is recursive. A folder that is already gone throws into the catch
                // below and is only logged, while the counter still advances.
                Directory.Delete(carpeta, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"⚠️ No se pudo eliminar carpeta: {carpeta} → {ex.Message}");
            }

            contador++;
            if (contador % 10 == 0)
                Console.WriteLine($"📁 Eliminando carpetas... ({contador}/{totalElementos})");
        }

        // 4. Borrar la carpeta raíz
        try
        {
            // Also recursive, so anything the passes above could not remove is attempted once more
            // together with the root.
            Directory.Delete(rutaObjetivo, true);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"⚠️ No se pudo eliminar carpeta raíz: {ex.Message}");
        }

        // Success is judged only by the root's absence, not by the per-item failures logged above.
        bool eliminada = !Directory.Exists(rutaObjetivo);
        Console.WriteLine(eliminada ? "✅ Carpeta eliminada completamente." : "⚠️ La carpeta no se eliminó por completo.");
        return eliminada;
    }
    catch (Exception ex)
    {
        Console.WriteLine("❌ Error al eliminar carpeta: " + ex.Message);
        return false;
    }
}
        
        

        /// <summary>
        /// Looks for java.exe at .minecraft/java/&lt;_versionJava&gt;/bin and stores the path in
        /// _rutaJava, or an empty string when the file is absent. An exception shows its message on
        /// the label and leaves _rutaJava as it was. The label is written directly, so this must
        /// run on the UI thread.
        /// </summary>
        private string ObtenerRutaJava()
        {
            try
            {
                string rutaJava = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "java");
                var rutaJavaFinal = Path.Combine(rutaJava, _versionJava, "bin", "java.exe");

                _rutaJava = File.Exists(rutaJavaFinal) ? rutaJavaFinal : string.Empty;
            }
            catch (Exception ex)
            {
                _labelInfo.Text = ex.Message;
            }

            return _rutaJava;
        }


        /// <summary>
        /// Re-resolves Java from disk and downloads it only when nothing usable is found. Returns
        /// false after showing an error when the download yields no path, which makes
        /// InstalarMinecraft stop before touching Minecraft.
        /// </summary>
        private async Task<bool> VerificarYPrepararJavaAsync()
        {
            _rutaJava = ObtenerRutaJava();

            if (string.IsNullOrEmpty(_rutaJava) || !File.Exists(_rutaJava))
            {
                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "☕ Java no encontrado. Preparando descarga...");
                _rutaJava = await DescargarJavaAsync();

                if (string.IsNullOrEmpty(_rutaJava))
                {
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "❌ No se pudo instalar Java.");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Downloads the Java zip, writes it to java_temp.zip in the temp folder, extracts it over
        /// .minecraft/java and deletes the zip. Returns the java.exe path if it exists afterwards.
        /// Returns null both when the archive did not produce that path and on any exception; an
        /// exception is shown on the label and the bar is hidden. An existing java.exe returns
        /// immediately without downloading.
        /// </summary>
        private async Task<string> DescargarJavaAsync()
        {
            try
            {
                string rutaJava = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "java");
                var rutaFinal = Path.Combine(rutaJava, _versionJava, "bin", "java.exe");
                string rutaZipTemp = Path.Combine(Path.GetTempPath(), "java_temp.zip");

                if (File.Exists(rutaFinal))
                {
                    await _dispatcher.EnqueueAsync(() =>
                    {
                        _labelInfo.Visibility = Visibility.Visible;
                        _labelInfo.Text = "✅ Java ya está instalado.";
                    });
                    return rutaFinal;
                }

                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Visibility = Visibility.Visible;
                    _progressBar.Visibility = Visibility.Visible;
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "⬇️ Descargando Java...";
                });

                // GetByteArrayAsync buffers the whole archive in memory before anything is written
                // to disk.
                using var http = new HttpClient();
                var data = await http.GetByteArrayAsync(_urlZipJava);
                await File.WriteAllBytesAsync(rutaZipTemp, data);

                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "📦 Descomprimiendo Java...");
                // overwriteFiles lets a rerun extract over files left by an earlier partial
                // extraction.
                ZipFile.ExtractToDirectory(rutaZipTemp, rutaJava, overwriteFiles: true);
                File.Delete(rutaZipTemp);

                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = "✅ Java instalado correctamente.";
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility = Visibility.Collapsed;
                });

                // A successful extraction is not enough: the zip must contain the _versionJava
                // folder for this path to exist.
                return File.Exists(rutaFinal) ? rutaFinal : null;
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Visibility = Visibility.Visible;
                    _labelInfo.Text = "❌ Error al instalar Java: " + ex.Message;
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility = Visibility.Collapsed;
                });
                return null;
            }
        }

        /// <summary>
        /// Lists the release names CmlLib knows for the default .minecraft path. Other version
        /// types are dropped by a case-insensitive Type match, as are blank names and
        /// case-insensitive duplicates. The order is whatever GetAllVersionsAsync returns.
        /// </summary>
        public async Task<IReadOnlyList<string>> ObtenerVersionesClienteVanillaAsync()
        {
            var launcher = new MinecraftLauncher(new MinecraftPath());
            var versions = await launcher.GetAllVersionsAsync();

            return versions
                .Where(version => string.Equals(version.Type, "release", StringComparison.OrdinalIgnoreCase))
                .Select(version => version.Name)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }

        /// <summary>
        /// Same check as ClienteVersionInstalado, across every Minecraft folder found in AppData.
        /// </summary>
        public bool ClienteVanillaInstalado(string versionId)
        {
            return ClienteVersionInstalado(versionId);
        }

        /// <summary>
        /// NeoForge profiles are looked up under the id neoforge-&lt;version&gt;, the same id
        /// InstalarClienteNeoForgeAsync returns. A blank version is false without touching disk.
        /// </summary>
        public bool ClienteNeoForgeInstalado(string neoForgeVersion)
        {
            return !string.IsNullOrWhiteSpace(neoForgeVersion) && ClienteVersionInstalado($"neoforge-{neoForgeVersion}");
        }
        
        /// <summary>
        /// Maps a server to its game folder. Vanilla always shares AppData/.minecraft, NeoForge and
        /// Paper each get a folder of their own, and any other type throws ArgumentException. The
        /// folder name joins the client type, a sanitised server name and the first 10 lowercase
        /// hex digits of SHA-256 over 'type|name'. The hash keeps two names that sanitise alike in
        /// separate folders.
        /// </summary>
        public string ObtenerDirectorioCliente(string serverType, string serverName)
        {
            const string baseName = ".minecraft";

            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (string.Equals(serverType, "Vanilla", StringComparison.OrdinalIgnoreCase))
                return Path.Combine(appData, baseName);

            string clientType = string.Equals(serverType, "NeoForge", StringComparison.OrdinalIgnoreCase)
                ? "forge"
                : string.Equals(serverType, "Paper", StringComparison.OrdinalIgnoreCase)
                    ? "paper"
                    : throw new ArgumentException($"Tipo de cliente Minecraft no compatible: {serverType}", nameof(serverType));

            // Invalid file-name characters and slashes become '_', then spaces and trailing dots
            // are trimmed. For example, 'My:Server.' becomes 'My_Server'. A null name becomes
            // 'server' here, but the hash below still uses the raw value.
            string safeServerName = string.Concat((serverName ?? "server")
                .Select(ch => Path.GetInvalidFileNameChars().Contains(ch) || ch is '/' or '\\' ? '_' : ch))
                .Trim()
                .TrimEnd('.');
            // A name made only of spaces and dots trims to empty and is replaced by 'server'.
            if (string.IsNullOrWhiteSpace(safeServerName))
                safeServerName = "server";

            // The hash input keeps serverType's casing as passed. So 'neoforge' and 'NeoForge' map
            // to the same client type but to different folders.
            string identityHash = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes($"{serverType}|{serverName}")))
                .Substring(0, 10)
                .ToLowerInvariant();

            return Path.Combine(appData, $"{baseName}_{clientType}_{safeServerName}_{identityHash}");
        }

        /// <summary>
        /// Returns every direct child of AppData named .minecraft or starting with .minecraft_
        /// (case-insensitive). This covers both the shared folder and the per-server folders
        /// ObtenerDirectorioCliente names. There is no recursion.
        /// </summary>
        public IReadOnlyList<string> ObtenerDirectoriosMinecraft()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            if (!Directory.Exists(appData))
                return Array.Empty<string>();

            return Directory.EnumerateDirectories(appData)
                .Where(path =>
                {
                    string name = Path.GetFileName(path);
                    return string.Equals(name, ".minecraft", StringComparison.OrdinalIgnoreCase)
                        || name.StartsWith(".minecraft_", StringComparison.OrdinalIgnoreCase);
                })
                .ToArray();
        }

        /// <summary>
        /// True when the version is complete in any of those folders, checked in enumeration order
        /// and stopping at the first hit.
        /// </summary>
        public bool ClienteVersionInstalado(string versionId)
        {
            if (string.IsNullOrWhiteSpace(versionId))
                return false;

            return ObtenerDirectoriosMinecraft().Any(directory => ClienteVersionInstalado(directory, versionId));
        }
        
        /// <summary>
        /// A version counts as installed when versions/&lt;id&gt;/&lt;id&gt;.json exists and one of
        /// two things holds: &lt;id&gt;.jar sits beside it, or the json names an inheritsFrom
        /// parent whose own json and jar exist. Only one level of inheritance is followed.
        /// Unreadable or malformed json yields false.
        /// </summary>
        public bool ClienteVersionInstalado(string gameDirectory, string versionId)
        {
            if (string.IsNullOrWhiteSpace(gameDirectory) || string.IsNullOrWhiteSpace(versionId)) return false;
            string versionDirectory = Path.Combine(gameDirectory, "versions", versionId);
            string versionJson = Path.Combine(versionDirectory, $"{versionId}.json");
            if (!File.Exists(versionJson)) return false;

            if (File.Exists(Path.Combine(versionDirectory, $"{versionId}.jar"))) return true;
            try
            {
                using JsonDocument document = JsonDocument.Parse(File.ReadAllText(versionJson));
                // For example, a profile without its own jar that inherits from 1.21.4 passes only
                // if versions/1.21.4/1.21.4.json and 1.21.4.jar are both present.
                if (!document.RootElement.TryGetProperty("inheritsFrom", out JsonElement parent)) return false;
                string parentId = parent.GetString();
                return !string.IsNullOrWhiteSpace(parentId) && File.Exists(Path.Combine(gameDirectory, "versions", parentId, $"{parentId}.json")) && File.Exists(Path.Combine(gameDirectory, "versions", parentId, $"{parentId}.jar"));
            }
            catch (Exception ex) when (ex is IOException or System.Text.Json.JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes one versions/&lt;id&gt; folder recursively and returns false when it does not
        /// exist. versionId must be a bare name that Path.GetFileName returns unchanged, so 'a/b'
        /// is rejected with ArgumentException.
        /// </summary>
        public bool EliminarClienteVersion(string gameDirectory, string versionId)
        {
            if (string.IsNullOrWhiteSpace(gameDirectory) || string.IsNullOrWhiteSpace(versionId) || !string.Equals(Path.GetFileName(versionId), versionId, StringComparison.Ordinal))
                throw new ArgumentException("La ruta o la versión del cliente no es válida.");

            string versionsDirectory = Path.GetFullPath(Path.Combine(gameDirectory, "versions"));
            string versionDirectory = Path.GetFullPath(Path.Combine(versionsDirectory, versionId));
            // The full-path prefix check catches names the bare-name test lets through. '..'
            // resolves to the game folder itself and '.' to versions itself. Both lack the
            // trailing separator and throw InvalidOperationException.
            if (!versionDirectory.StartsWith(versionsDirectory + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("La versión indicada está fuera de la carpeta de clientes.");

            if (!Directory.Exists(versionDirectory)) return false;
            Directory.Delete(versionDirectory, true);
            return true;
        }

        /// <summary>
        /// Installs a vanilla version into gameDirectory and adopts the given label and bar as the
        /// shared controls. Task progress drives the bar when a total is known, and byte progress
        /// overrides it with a download percentage. After InstallAsync the on-disk check must pass,
        /// or InvalidDataException is thrown. On any failure the bar is hidden and the exception is
        /// rethrown.
        /// </summary>
        public async Task InstalarClienteVanillaAsync(string versionId, TextBlock labelInfo, ProgressBar barraProgreso, string gameDirectory = null)
        {
            if (string.IsNullOrWhiteSpace(versionId))
                throw new ArgumentException("Selecciona una versión de Minecraft.", nameof(versionId));

            _labelInfo = labelInfo;
            _progressBar = barraProgreso;
            // A missing gameDirectory means the shared AppData/.minecraft. The folder is created
            // first so CmlLib gets an existing root.
            gameDirectory ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");
            Directory.CreateDirectory(gameDirectory);
            var launcher = new MinecraftLauncher(new MinecraftPath(gameDirectory));

            await _dispatcher.EnqueueAsync(() =>
            {
                _labelInfo.Visibility = Visibility.Visible;
                _progressBar.Visibility = Visibility.Visible;
                _progressBar.IsIndeterminate = true;
                _progressBar.Value = 0;
                _labelInfo.Text = $"Preparando Minecraft Vanilla {versionId}…";
            });

            // The handler queues through _dispatcher with TryEnqueue and does not wait for the
            // update. For example, 30 of 120 tasks sets the bar to 25, and a zero total switches
            // it back to indeterminate.
            var fileProgress = new Progress<InstallerProgressChangedEventArgs>(progress => _dispatcher.TryEnqueue(() =>
            {
                if (progress.TotalTasks > 0)
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Value = Math.Clamp(100.0 * progress.ProgressedTasks / progress.TotalTasks, 0, 100);
                }
                else
                    _progressBar.IsIndeterminate = true;
                _labelInfo.Text = $"Minecraft Vanilla {versionId}: {progress.Name} ({progress.ProgressedTasks}/{progress.TotalTasks})…";
            }));
            var byteProgress = new Progress<ByteProgress>(progress =>
            {
                // Reports without a known size are skipped, which avoids dividing by zero. For
                // example, 5,000,000 of 20,000,000 bytes shows 25%.
                if (progress.TotalBytes <= 0) return;
                double percent = Math.Clamp(100.0 * progress.ProgressedBytes / progress.TotalBytes, 0, 100);
                _dispatcher.TryEnqueue(() =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Value = percent;
                    _labelInfo.Text = $"Descargando archivos de Minecraft Vanilla {versionId}… {percent:0}%";
                });
            });

            try
            {
                await launcher.InstallAsync(versionId, fileProgress, byteProgress);
                // InstallAsync finishing does not count as success by itself; the json/jar check
                // decides.
                if (!ClienteVersionInstalado(gameDirectory, versionId))
                    throw new InvalidDataException($"CmlLib terminó, pero no se encontró completa la instalación Vanilla {versionId}.");
                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Value = 100;
                    _labelInfo.Text = $"Minecraft Vanilla {versionId} instalado correctamente.";
                });
            }
            catch
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility = Visibility.Collapsed;
                });
                throw;
            }
        }

        /// <summary>
        /// Launches a vanilla version with no server to join. The port is still passed, but
        /// ServerIp stays null.
        /// </summary>
        public async Task<Process> LanzarClienteVanillaAsync(string versionId, bool fullScreen = false, int maximumRamMb = 4096, string gameDirectory = null)
        {
            return await LanzarClienteAsync(versionId, fullScreen, maximumRamMb, null, 25565, gameDirectory);
        }

        /// <summary>
        /// Builds and starts a client process with an offline session named by
        /// GetOfflineMinecraftUsername. The version must pass ClienteVersionInstalado in
        /// gameDirectory, or InvalidOperationException is thrown before CmlLib is used. The caller
        /// owns the started Process that is returned. If Start reports false, the process is
        /// disposed and an exception thrown.
        /// </summary>
        public async Task<Process> LanzarClienteAsync(
            string versionId,
            bool fullScreen = false,
            int maximumRamMb = 4096,
            string serverIp = null,
            int serverPort = 25565,
            string gameDirectory = null)
        {
            gameDirectory ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");
            if (!ClienteVersionInstalado(gameDirectory, versionId))
                throw new InvalidOperationException($"El cliente Minecraft {versionId} no está instalado.");

            var launcher = new MinecraftLauncher(new MinecraftPath(gameDirectory));
            // Loads the version list before building; the result itself is discarded.
            await launcher.GetAllVersionsAsync();
            var session = MSession.CreateOfflineSession(GetOfflineMinecraftUsername());
            // RAM is clamped to 1024–65536 MB (512 becomes 1024) and the port to 1–65535 (0
            // becomes 1).
            var options = new MLaunchOption
            {
                Session = session,
                MaximumRamMb = Math.Clamp(maximumRamMb, 1024, 65536),
                FullScreen = fullScreen,
                ServerIp = serverIp,
                ServerPort = Math.Clamp(serverPort, 1, 65535)
            };
            var process = await launcher.BuildProcessAsync(versionId, options);
            // UseShellExecute must be false for CreateNoWindow to apply, so no console window
            // opens for the Java process.
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            if (!process.Start())
            {
                process.Dispose();
                throw new InvalidOperationException("No se pudo iniciar Minecraft Vanilla.");
            }

            return process;
        }

        /// <summary>
        /// Installs NeoForge into gameDirectory in stages and returns the profile id
        /// neoforge-&lt;version&gt;. First the vanilla base is installed and CmlLib's Java for it
        /// is resolved. Then the NeoForge installer jar is cached in the temp folder and run with
        /// --installClient against gameDirectory. Next CmlLib installs the new profile, and finally
        /// the on-disk check must pass. Any failure hides the bar and is rethrown.
        /// </summary>
        public async Task<string> InstalarClienteNeoForgeAsync(string minecraftVersion, string neoForgeVersion, TextBlock labelInfo, ProgressBar barraProgreso, string gameDirectory = null)
        {
            if (string.IsNullOrWhiteSpace(minecraftVersion))
                throw new ArgumentException("Selecciona una versión de Minecraft.", nameof(minecraftVersion));
            if (string.IsNullOrWhiteSpace(neoForgeVersion))
                throw new ArgumentException("El servidor no tiene una versión NeoForge configurada.", nameof(neoForgeVersion));

            _labelInfo = labelInfo;
            _progressBar = barraProgreso;
            gameDirectory ??= Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ".minecraft");
            Directory.CreateDirectory(gameDirectory);
            var launcher = new MinecraftLauncher(new MinecraftPath(gameDirectory));
            
            await _dispatcher.EnqueueAsync(() =>
            {
                _labelInfo.Visibility = Visibility.Visible;
                _progressBar.Visibility = Visibility.Visible;
                _progressBar.IsIndeterminate = true;
                _progressBar.Value = 0;
                _labelInfo.Text = $"Preparando la base Vanilla {minecraftVersion} para NeoForge…";
            });

            void updateProgress(InstallerProgressChangedEventArgs progress) => _dispatcher.TryEnqueue(() =>
            {
                if (progress.TotalTasks > 0)
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Value = Math.Clamp(100.0 * progress.ProgressedTasks / progress.TotalTasks, 0, 100);
                }
                else
                    _progressBar.IsIndeterminate = true;
                _labelInfo.Text = $"NeoForge {neoForgeVersion}: {progress.Name} ({progress.ProgressedTasks}/{progress.TotalTasks})…";
            });
            var fileProgress = new Progress<InstallerProgressChangedEventArgs>(updateProgress);
            var byteProgress = new Progress<ByteProgress>(progress =>
            {
                if (progress.TotalBytes <= 0) return;
                double percent = Math.Clamp(100.0 * progress.ProgressedBytes / progress.TotalBytes, 0, 100);
                _dispatcher.TryEnqueue(() =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Value = percent;
                    _labelInfo.Text = $"Descargando dependencias NeoForge… {percent:0}%";
                });
            });

            try
            {
                // CmlLib calls run inside Task.Run so their synchronous parts stay off the
                // caller's thread. Progress still reaches the UI through the dispatcher.
                await Task.Run(async () => await launcher.InstallAsync(minecraftVersion, fileProgress, byteProgress));
                var vanillaVersion = await Task.Run(async () => await launcher.GetVersionAsync(minecraftVersion));
                // Java comes from CmlLib's runtime for the vanilla version, not from _rutaJava, so
                // this path works in any game folder.
                string javaPath = launcher.GetJavaPath(vanillaVersion);
                if (string.IsNullOrWhiteSpace(javaPath) || !File.Exists(javaPath))
                    throw new InvalidOperationException($"No se encontró Java compatible para Minecraft {minecraftVersion}.");

                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = true;
                    _progressBar.Value = 0;
                    _labelInfo.Text = $"Instalando NeoForge {neoForgeVersion}…";
                });
                
                // This id is the versions folder name the final check looks for, and it is also
                // what callers pass to LanzarClienteAsync.
                string profileId = $"neoforge-{neoForgeVersion}";
                string installerPath = Path.Combine(Path.GetTempPath(), $"neoforge-{neoForgeVersion}-installer.jar");
                // A cached, non-empty installer is reused. A new one is streamed to a .part file
                // and renamed only after the copy completes, so an interrupted download never
                // leaves a partial file under the name this check accepts.
                if (!File.Exists(installerPath) || new FileInfo(installerPath).Length == 0)
                {
                    using var http = new HttpClient();
                    using var response = await http.GetAsync(new NeoForgeVersion(neoForgeVersion).NeoForgeUrl, HttpCompletionOption.ResponseHeadersRead);
                    response.EnsureSuccessStatusCode();
                    await using var source = await response.Content.ReadAsStreamAsync();
                    await using (var destination = new FileStream(installerPath + ".part", FileMode.Create, FileAccess.Write, FileShare.None, 81920, true))
                        await source.CopyToAsync(destination);
                    File.Move(installerPath + ".part", installerPath, true);
                }

                string launcherProfilesPath = Path.Combine(gameDirectory, "launcher_profiles.json");
                // If absent, the profiles file is written before the installer runs, with one
                // custom profile pointing at the vanilla version. An existing file is left
                // untouched.
                if (!File.Exists(launcherProfilesPath))
                {
                    const string emptyProfile = "{\"profiles\":{\"BribedexLauncher\":{\"name\":\"Bribedex Launcher\",\"type\":\"custom\",\"lastVersionId\":\"" + "{VERSION}" + "\"}},\"settings\":{},\"version\":1}";
                    File.WriteAllText(launcherProfilesPath, emptyProfile.Replace("{VERSION}", minecraftVersion));
                }

                // Both output streams are redirected so the installer's lines can be shown live
                // and kept for the error message.
                var startInfo = new ProcessStartInfo
                {
                    FileName = javaPath,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                // ArgumentList quotes each item itself, so paths containing spaces need no
                // escaping.
                startInfo.ArgumentList.Add("-jar");
                startInfo.ArgumentList.Add(installerPath);
                startInfo.ArgumentList.Add("--installClient");
                startInfo.ArgumentList.Add(gameDirectory);
                var installerOutput = new StringBuilder();
                var installerOutputLock = new object();
                // Both output streams fire on different threads, so their lines go into one buffer
                // under a lock. The buffer is trimmed from the front to keep the last 12,000
                // characters: after an append brings it to 12,500, the first 500 go.
                void rememberLine(string line)
                {
                    if (string.IsNullOrWhiteSpace(line)) return;
                    lock (installerOutputLock)
                    {
                        installerOutput.AppendLine(line);
                        if (installerOutput.Length > 12_000) installerOutput.Remove(0, installerOutput.Length - 12_000);
                    }
                    // Each non-blank line also replaces the label text, without waiting for the
                    // UI.
                    _dispatcher.TryEnqueue(() => _labelInfo.Text = $"NeoForge {neoForgeVersion}: {line}");
                }
                using var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
                process.OutputDataReceived += (_, e) => rememberLine(e.Data);
                process.ErrorDataReceived += (_, e) => rememberLine(e.Data);
                if (!process.Start()) throw new InvalidOperationException("No se pudo iniciar el instalador NeoForge.");
                // Asynchronous reads must begin after Start. Draining both redirected pipes keeps
                // the installer from blocking on a full buffer.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                await process.WaitForExitAsync();
                if (process.ExitCode != 0)
                {
                    string details;
                    lock (installerOutputLock) details = installerOutput.ToString();
                    // A failing run deletes the cached installer, so the next attempt downloads it
                    // again. The exception carries the retained output.
                    File.Delete(installerPath);
                    throw new InvalidOperationException($"El instalador NeoForge terminó con código {process.ExitCode}. {details.Trim()}");
                }

                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = true;
                    _progressBar.Value = 0;
                    _labelInfo.Text = $"Descargando dependencias y runtime para NeoForge {neoForgeVersion}…";
                });
                // After the installer exits, CmlLib installs profileId, fetching the files that
                // profile lists, and then loads it once more.
                await Task.Run(async () => await launcher.InstallAsync(profileId, fileProgress, byteProgress));
                await Task.Run(async () => await launcher.GetVersionAsync(profileId));
                
                // As with vanilla, success is decided by the json/jar check, following
                // inheritsFrom to the vanilla base.
                if (!ClienteVersionInstalado(gameDirectory, profileId))
                    throw new InvalidDataException($"El instalador terminó, pero no se encontró completo el perfil NeoForge {profileId}.");

                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Value = 100;
                    _labelInfo.Text = $"NeoForge {neoForgeVersion} para Minecraft {minecraftVersion} está instalado.";
                });
                return profileId;
            }
            catch
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility = Visibility.Collapsed;
                });
                throw;
            }
        }

        /// <summary>
        /// Runs the fixed pipeline on AppData/.minecraft: Java, vanilla, launcher_profiles.json,
        /// language option, NeoForge, removal of old jars, then the mods zip. Java or vanilla
        /// failures stop it after a label message. NeoForge and mods failures are rethrown by their
        /// methods and land in the outer catch, which shows the message and hides the bar. Nothing
        /// is thrown to the caller.
        /// </summary>
        public async Task InstalarMinecraft(TextBlock labelInfo, ProgressBar barraProgreso)
        {
            try
            {
                _labelInfo = labelInfo;
                _progressBar = barraProgreso;

                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Visibility = Visibility.Visible;
                    _progressBar.Visibility = Visibility.Visible;
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "⚙️ Preparando instalación de Minecraft...";
                });

                // CmlLib's default MinecraftPath, used by the steps below, points at this same
                // folder on Windows.
                string rutaBase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");
                Directory.CreateDirectory(rutaBase);

                // The helper writes its own failure message, so this only returns.
                if (!await VerificarYPrepararJavaAsync())
                    return;

                // Only the existence of the versions/<id> folder is checked here, not its json or
                // jar.
                if (!VerificarVersionInstalada(_versionMinecraft))
                {
                    await _dispatcher.EnqueueAsync(() =>
                    {
                        _progressBar.IsIndeterminate = true;
                        _labelInfo.Text = $"⬇️ Descargando Minecraft {_versionMinecraft}...";
                    });

                    try
                    {
                        var path = new MinecraftPath();
                        var launcher = new MinecraftLauncher(path);

                        await launcher.InstallAsync(_versionMinecraft);
                        await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"✅ Minecraft {_versionMinecraft} instalado correctamente.");
                    }
                    catch (Exception ex)
                    {
                        await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"❌ Error instalando Minecraft: {ex.Message}");
                        return;
                    }
                }
                else
                {
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"✅ Minecraft {_versionMinecraft} ya está instalado.");
                }

                // Both methods are async void and cannot be awaited. Their file writes happen
                // before their first await, so the files exist when the next line runs, while
                // their label messages may arrive later.
                CrearLauncherProfilesSiNoExiste();
                EstablecerIdiomaPredeterminado();
                // NeoForge failures are rethrown, skipping the mods steps and reaching the outer
                // catch.
                await InstallNeoForge(_versionNeoForge, barraProgreso);

                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "🧹 Limpiando carpeta de mods...";
                });
                // Old top-level jars are removed first. The mods step then deletes and recreates
                // the whole folder before extracting.
                await LimpiarMods();
                
                await DescargarYInstalarModsAsync(_versionNeoForge, barraProgreso);

                // These two status texts are queued back to back and replaced at once by the
                // completion message below.
                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "🌐 Configurando idioma del juego...";
                }); await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "🧾 Verificando perfil del launcher...";
                });

                await _dispatcher.EnqueueAsync(() =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Value = 100;
                    _progressBar.Visibility = Visibility.Collapsed;
                    _labelInfo.Text = "🎮 Instalación completada correctamente. Listo para jugar.";
                });
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = $"❌ Error inesperado durante la instalación: {ex.Message}";
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility = Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// Checks only that versions/&lt;id&gt; exists as a folder under the default .minecraft. An
        /// empty or partial folder still counts.
        /// </summary>
        public bool VerificarVersionInstalada(string versionId)
        {
            string ruta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "versions", versionId);
            return Directory.Exists(ruta);
        }

        /// <summary>
        /// Installs NeoForge through CmlLib's NeoForgeInstaller into the default path unless
        /// versions/&lt;versionForge&gt; already exists. Errors are shown on the label, written to
        /// the console and rethrown; the bar is hidden whether or not the install succeeds.
        /// </summary>
        private async Task InstallNeoForge(string versionForge, ProgressBar barraProgreso)
        {
            if (!VerificarVersionInstalada(versionForge))
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = $"⬇️ Descargando NeoForge {versionForge}...";
                    barraProgreso.Visibility = Visibility.Visible;
                    barraProgreso.IsIndeterminate = false;
                    barraProgreso.Value = 0;
                });

                try
                {
                    var path = new MinecraftPath();
                    var launcher = new MinecraftLauncher(path);

                    // The installer works through the launcher, so it shares the launcher's
                    // default path and version list.
                    var installer = new NeoForgeInstaller(launcher);

                    // It uses the Java resolved by VerificarYPrepararJavaAsync, and
                    // SkipIfAlreadyInstalled lets the installer skip work it finds already done.
                    var installOptions = new ForgeInstallOptions
                    {
                        JavaPath = _rutaJava,
                        SkipIfAlreadyInstalled = true,
                        FileProgress = new Progress<InstallerProgressChangedEventArgs>(e =>
                        {
                            _dispatcher.TryEnqueue(() => _labelInfo.Text = $"📦 Instalando archivo: {e.Name}");
                        }),
                        ByteProgress = new Progress<CmlLib.Core.ByteProgress>(e =>
                        {
                            // File progress only names the current item, while byte progress sets
                            // the bar. Reports without a total are ignored.
                            if (e.TotalBytes > 0)
                            {
                                double progress = 100.0 * e.ProgressedBytes / e.TotalBytes;
                                _dispatcher.TryEnqueue(() => barraProgreso.Value = progress);
                            }
                        })
                    };

                    await installer.Install(_versionNeoForge, installOptions);

                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"✅ NeoForge {versionForge} instalado correctamente.");
                }
                catch (Exception ex)
                {
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"❌ Error instalando NeoForge: {ex.Message}");
                    Console.WriteLine(ex);
                    throw;
                }
                finally
                {
                    // This runs after both success and the rethrow, so the bar never stays
                    // visible.
                    await _dispatcher.EnqueueAsync(() =>
                    {
                        barraProgreso.Visibility = Visibility.Collapsed;
                        barraProgreso.IsIndeterminate = false;
                    });
                }
            }
            else
            {
                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"✅ NeoForge {versionForge} ya está instalado.");
            }
        }

        /// <summary>
        /// Sets the main button's look from one fact: whether
        /// versions/&lt;_versionMinecraft&gt;/&lt;same&gt;.jar exists under .minecraft. Missing
        /// gives a dark red install button, present a dark green start button. The button is shown
        /// and enabled either way, and updates go through the dispatcher passed in rather than
        /// _dispatcher.
        /// </summary>
        public async Task VerificarInstalacionMinecraft(Button iniciar, TextBlock info, DispatcherQueue dispatcher)
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string rutaMinecraft = Path.Combine(appData, ".minecraft");
            string versionRequerida = _versionMinecraft;
            string rutaVersion = Path.Combine(rutaMinecraft, "versions", versionRequerida, versionRequerida + ".jar");
            var necesitaInstalar = true;

            if (Directory.Exists(rutaMinecraft) && File.Exists(rutaVersion))
                necesitaInstalar = false;

            await dispatcher.EnqueueAsync(() =>
            {
                iniciar.Visibility = Visibility.Visible;
                iniciar.Content = necesitaInstalar ? "Instalar Minecraft" : "Iniciar Minecraft";
                iniciar.Background = new SolidColorBrush(necesitaInstalar ? Microsoft.UI.Colors.DarkRed : Microsoft.UI.Colors.DarkGreen);
                iniciar.IsEnabled = true;
            });
        }

        /// <summary>
        /// Installs _versionMinecraft into the default path if its versions folder is absent,
        /// reporting on the label. Errors are shown and logged but not rethrown, and after an
        /// install attempt the bar is hidden in the finally block.
        /// </summary>
        private async Task InstalarMinecraftVanilla()
        {
            if (!VerificarVersionInstalada(_versionMinecraft))
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = $"⬇️ Descargando Minecraft {_versionMinecraft}...";
                    _progressBar.Visibility = Visibility.Visible;
                    _progressBar.IsIndeterminate = true;
                });

                try
                {
                    var path = new MinecraftPath();
                    var launcher = new MinecraftLauncher(path);
                    var sesionOffline = MSession.CreateOfflineSession(GetOfflineMinecraftUsername());

                    var options = new MLaunchOption
                    {
                        Session = sesionOffline,
                        JavaPath = _rutaJava,
                        MaximumRamMb = 4096
                    };

                    await launcher.InstallAsync(_versionMinecraft);

                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"✅ Minecraft {_versionMinecraft} instalado correctamente.");
                }
                catch (Exception ex)
                {
                    await _dispatcher.EnqueueAsync(() =>
                    {
                        _labelInfo.Text = $"❌ Error instalando Minecraft: {ex.Message}";
                    });
                    Console.WriteLine(ex);
                }
                finally
                {
                    await _dispatcher.EnqueueAsync(() =>
                    {
                        _progressBar.IsIndeterminate = false;
                        _progressBar.Visibility = Visibility.Collapsed;
                    });
                }
            }
            else
            {
                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"✅ Minecraft {_versionMinecraft} ya está instalado.");
            }
        }

        /// <summary>
        /// Sets the game language to es_es. It creates options.txt with that line when missing,
        /// appends the line when the file has no 'lang:' text, and otherwise keeps whatever
        /// language is set. Exceptions are caught here and shown on the label, because async void
        /// callers cannot observe them.
        /// </summary>
        private async void EstablecerIdiomaPredeterminado()
        {
            try
            {
                string rutaMinecraft = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");
                string rutaOptions = Path.Combine(rutaMinecraft, "options.txt");

                // Si el archivo no existe, crearlo con el idioma por defecto
                if (!File.Exists(rutaOptions))
                {
                    // The file is written before the first await, so it exists as soon as the
                    // synchronous call returns.
                    File.WriteAllText(rutaOptions, "lang:es_es\n");
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "🌐 Idioma predeterminado establecido en español (es_es).");
                    return;
                }

                // Si ya existe, leer su contenido y modificarlo si hace falta
                string contenido = File.ReadAllText(rutaOptions);

                // Any occurrence of 'lang:' counts, whatever its value.
                if (!contenido.Contains("lang:"))
                {
                    // No hay línea de idioma, añadir una
                    File.AppendAllText(rutaOptions, "\nlang:es_es\n");
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "🌐 Idioma predeterminado añadido a options.txt.");
                }
                else
                {
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "✅ Idioma ya configurado en options.txt.");
                }
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "❌ Error al establecer idioma: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes a minimal launcher_profiles.json, with empty profiles and settings and version 1,
        /// only when none exists. An existing file is never changed. Runs as async void; errors are
        /// caught and shown on the label.
        /// </summary>
        private async void CrearLauncherProfilesSiNoExiste()
        {
            try
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "launcher_profiles.json");

                if (!File.Exists(path))
                {
                    string json = """
                                      {
                                        "profiles": {},
                                        "settings": {},
                                        "version": 1
                                      }
                                  """;

                    File.WriteAllText(path, json);
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "📄 Se ha creado launcher_profiles.json por primera vez.");
                }
                else
                {
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "✅ launcher_profiles.json ya existe.");
                }
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "❌ Error al crear launcher_profiles.json: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Launches the NeoForge profile from the default folder in full screen, with an offline
        /// session and a fixed server, after a resource-pack check. Once started, skin setup runs
        /// alongside. The real game process is then looked up and, if found, watched for new packs
        /// in the background. All errors end as a label message.
        /// </summary>
        public async Task LanzarMinecraft()
        {
            // The profile id follows the same neoforge-<version> pattern
            // InstalarClienteNeoForgeAsync uses.
            var versionForge = $"neoforge-{_versionNeoForge}";
            // A missing profiles file is written synchronously before the launch continues.
            CrearLauncherProfilesSiNoExiste();

            try
            {
                // Comprobación temprana antes de lanzar el juego
                if (DetectarXrayPack(out string nombreSospechoso))
                {
                    // Close is the default button, so pressing Enter also cancels.
                    var advertenciaDialog = new ContentDialog
                    {
                        Title = "❌ Posible trampa detectada",
                        Content = $"🚨 Se ha detectado un resource pack potencialmente ilegal: {nombreSospechoso}\n\n" +
                                  "Este pack presenta indicios claros de ser un Xray o similar (modificaciones visuales para obtener ventaja).\n\n" +
                                  "⚠️ Si decides continuar, se eliminará automáticamente este pack del sistema.\n" +
                                  "🚫 Además, si vuelves a colocarlo mientras el juego está abierto,\nserás baneado permanentemente del servidor sin apelación.\n\n" +
                                  "¿Deseas continuar y lanzar el juego?",
                        PrimaryButtonText = "Continuar",
                        CloseButtonText = "Cancelar",
                        DefaultButton = ContentDialogButton.Close,
                        XamlRoot = _labelInfo.XamlRoot
                    };

                    var decision = await advertenciaDialog.ShowAsync();

                    // The close button yields None, so Cancel lands here. Continue deletes the
                    // flagged pack, and a pack that cannot be deleted aborts with an error dialog.
                    if (decision == ContentDialogResult.None)
                    {
                        await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "❌ Lanzamiento cancelado por seguridad.");
                        return;
                    }
                    else if (decision == ContentDialogResult.Primary)
                    {
                        // Intentar eliminar el archivo
                        try
                        {
                            // Only the single pack reported by DetectarXrayPack is removed, since
                            // that method stops at its first match.
                            string ruta = Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                ".minecraft", "resourcepacks", nombreSospechoso);

                            File.Delete(ruta);
                        }
                        catch (Exception ex)
                        {
                            var errorBorrado = new ContentDialog
                            {
                                Title = "Error",
                                Content = $"⚠️ No se pudo eliminar el pack sospechoso:\n{ex.Message}",
                                CloseButtonText = "Aceptar",
                                XamlRoot = _labelInfo.XamlRoot
                            };
                            await errorBorrado.ShowAsync();
                            return;
                        }
                    }
                }

                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "🚀 Iniciando Minecraft...");

                var path = new MinecraftPath();
                var launcher = new MinecraftLauncher(path);

                // Same sanitised name as LanzarClienteAsync and the skin file copied later.
                MSession? session = MSession.CreateOfflineSession(GetOfflineMinecraftUsername());
                
                var options = new MLaunchOption
                {
                    Session = session,
                    JavaPath = _rutaJava,
                    MaximumRamMb = 4096,
                    FullScreen = true,
                    ServerIp = "game-server.example",
                    ServerPort = 25565
                };

                // CreateProcessAsync builds the Java command for the profile without starting it,
                // so the window settings below take effect at Start.
                var process = await launcher.CreateProcessAsync(versionForge, options);

                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden; // O puedes usar `Minimized` si prefieres ver la consola

                process.Start();

                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"✅ Minecraft lanzado con {versionForge}");
                
                // Not awaited: the skin task keeps polling for the config file on its own while
                // this method moves on.
                EsperarYEstablecerSkinAsync();
                
                await Task.Delay(3000); // Espera máxima por seguridad

                // The search polls with Thread.Sleep, so it runs on a pool thread to keep the UI
                // thread free.
                var javaProceso = await Task.Run(() => EsperarProcesoJava(10000)); // Espera hasta 10 s

                if (javaProceso != null)
                {
                    // The monitor also blocks with Thread.Sleep, so it runs on a pool thread. The
                    // using disposes the Process handle once monitoring returns.
                    _ = Task.Run(() => { using (javaProceso) MonitorearPacksMientrasSeJuega(javaProceso); }); // 👈 Lanza la vigilancia
                }
                else
                {
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "⚠️ No se pudo detectar el proceso real de Minecraft (java.exe). No se aplicará vigilancia anti-Xray.");
                    return;
                }
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"❌ Error al lanzar Minecraft: {ex.Message}");
            }
        }

        /// <summary>
        /// Scans java processes every 500 ms until the timeout, returning the first live one whose
        /// main window title contains 'Minecraft' (case-insensitive), or null. With 10000 ms that
        /// is about 20 scans. It blocks the calling thread.
        /// </summary>
        public Process EsperarProcesoJava(int timeoutMs = 10000)
        {
            var inicio = DateTime.Now;
            while ((DateTime.Now - inicio).TotalMilliseconds < timeoutMs)
            {
                // Each pass takes a new snapshot, so a game window created between passes is
                // picked up on the next one.
                var procesos = Process.GetProcessesByName("java");
                foreach (var p in procesos)
                {
                    try
                    {
                        // Reading HasExited or MainWindowTitle can throw for processes of other
                        // users or ones that just ended; those are skipped.
                        if (!p.HasExited && p.MainWindowTitle.Contains("Minecraft", StringComparison.OrdinalIgnoreCase))
                        {
                            return p; // ✅ Encontrado el proceso correcto
                        }
                    }
                    catch
                    {
                        // Algunos procesos no dejan acceder a ciertas propiedades,
                        // lo ignoramos y seguimos escaneando.
                    }
                }
                System.Threading.Thread.Sleep(500);
            }

            return null; // ❌ No se encontró Minecraft en el tiempo estimado.
        }
        
        /// <summary>
        /// Returns true, with the pack's file name, for the first top-level .zip in
        /// .minecraft/resourcepacks that matches any rule. Files are checked in listing order, and
        /// every entry of a zip is inspected before the next file. Rules: a keyword in the lowered
        /// path, keywords in a root pack.mcmeta, entries under the listed optifine or textures/misc
        /// folders, or a listed block texture more than 80% transparent. Folder packs are not
        /// examined.
        /// </summary>
        private bool DetectarXrayPack(out string nombrePackSospechoso)
        {
            nombrePackSospechoso = null;
            try
            {
                string resourcepacksDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "resourcepacks");
                // A missing resourcepacks folder means nothing to flag.
                if (!Directory.Exists(resourcepacksDir)) return false;

                foreach (string file in Directory.GetFiles(resourcepacksDir, "*.zip"))
                {
                    string nameLower = file.ToLowerInvariant();

                    // Paso 1: detectar palabras clave en nombre
                    if (nameLower.Contains("xray") || nameLower.Contains("wallhack"))
                    {
                        nombrePackSospechoso = Path.GetFileName(file);
                        return true;
                    }

                    // Paso 2: analizar contenido ZIP
                    using ZipArchive archive = ZipFile.OpenRead(file);
                    // Entry names are lowered before comparison, so mixed-case paths match the
                    // same rules.
                    foreach (var entry in archive.Entries)
                    {
                        string entryName = entry.FullName.ToLowerInvariant();

                        // Paso 3: detectar pack.mcmeta con descripción sospechosa
                        if (entryName == "pack.mcmeta")
                        {
                            using StreamReader reader = new StreamReader(entry.Open());
                            // The whole pack.mcmeta text is lowered and searched for the keywords,
                            // regardless of which JSON field holds them.
                            string content = reader.ReadToEnd().ToLowerInvariant();
                            if (content.Contains("xray") || content.Contains("x-ray") || content.Contains("see through") || content.Contains("orefinder"))
                            {
                                nombrePackSospechoso = Path.GetFileName(file);
                                return true;
                            }
                        }

                        // Paso 4: detectar archivos de shaders o texturas reveladoras
                        if (entryName.StartsWith("assets/minecraft/optifine/colormap/") ||
                            entryName.StartsWith("assets/minecraft/optifine/lightmap/") ||
                            entryName.StartsWith("assets/minecraft/textures/misc/"))
                        {
                            nombrePackSospechoso = Path.GetFileName(file);
                            return true;
                        }

                        // Paso 5: detectar transparencias excesivas en texturas clave
                        if (entryName.Contains("textures/block") &&
                            (entryName.Contains("stone.png") ||
                             entryName.Contains("diamond_ore.png") ||
                             entryName.Contains("deepslate_diamond_ore.png") ||
                             entryName.Contains("iron_ore.png") ||
                             entryName.Contains("gold_ore.png")))
                        {
                            try
                            {
                                using var imgStream = entry.Open();
                                using Bitmap bmp = new Bitmap(imgStream);

                                // Images that fail to decode are skipped by the empty catch below,
                                // so they never flag a pack.
                                if (EsDemasiadoTransparente(bmp))
                                {
                                    nombrePackSospechoso = Path.GetFileName(file);
                                    return true;
                                }
                            }
                            catch { /* Ignorar errores al leer imágenes */ }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Si hay error al leer los packs, no bloqueamos el lanzamiento
                _dispatcher.TryEnqueue(async () =>
                {
                    // A thrown error, such as a zip that cannot be opened, ends the scan of all
                    // remaining packs. The dialog is queued, not awaited, so the method returns
                    // false at once and the launch is not blocked.
                    var dialog = new ContentDialog
                    {
                        Title = "Error al verificar resource packs",
                        Content = $"⚠️ Error al verificar resource packs:\n{ex.Message}",
                        CloseButtonText = "Aceptar",
                        XamlRoot = _labelInfo.XamlRoot
                    };
                    await dialog.ShowAsync();
                });
            }

            return false;
        }
         
        /// <summary>
        /// Runs on a pool thread for as long as the game process lives, sleeping between checks.
        /// Pack names present at the start are remembered. When a new .zip name appears, it is
        /// added to that set and the whole folder is rescanned with DetectarXrayPack. A hit kills
        /// the game, queues a dialog, deletes the flagged pack and ends the watch.
        /// </summary>
        private void MonitorearPacksMientrasSeJuega(Process procesoMinecraft)
        {
            string resourcepacksDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "resourcepacks");

            // Obtener los packs actuales en el momento del lanzamiento
            var archivosIniciales = Directory.Exists(resourcepacksDir)
                ? Directory.GetFiles(resourcepacksDir, "*.zip").Select(Path.GetFileName).ToHashSet()
                : new HashSet<string>();

            // HasExited is read on each pass, so the loop ends soon after the game closes on its
            // own.
            while (procesoMinecraft != null && !procesoMinecraft.HasExited)
            {
                try
                {
                    // A folder that does not exist yet is waited for rather than treated as an
                    // error.
                    if (!Directory.Exists(resourcepacksDir))
                    {
                        System.Threading.Thread.Sleep(10000);
                        continue;
                    }

                    var archivosActuales = Directory.GetFiles(resourcepacksDir, "*.zip");

                    foreach (var file in archivosActuales)
                    {
                        string nombre = Path.GetFileName(file);

                        // A name is reported at most once, since it joins the set right away. The
                        // rescan covers every pack, not only the new one.
                        if (!archivosIniciales.Contains(nombre))
                        {
                            // 👇 Se ha añadido un nuevo .zip mientras estaba Minecraft abierto
                            archivosIniciales.Add(nombre);

                            // Errors inside a cycle fall into the catch below and are ignored, so
                            // the watch continues on the next pass.
                            if (DetectarXrayPack(out string nombreSospechoso))
                            {
                                try
                                {
                                    procesoMinecraft.Kill(); // 🔥 Mata el proceso Minecraft
                                }
                                catch
                                {
                                    // El proceso podría haberse cerrado por su cuenta
                                }

                                // The dialog is queued on the UI thread, because this method runs
                                // on a pool thread and cannot show it directly.
                                _dispatcher.TryEnqueue(async () =>
                                {
                                    var dialog = new ContentDialog
                                    {
                                        Title = "Xray detectado",
                                        Content = $"⛔ Minecraft ha sido cerrado por uso de un pack ilegal:\n\n{nombreSospechoso}\n\nEsta acción será registrada y puede conllevar un **baneo permanente**.",
                                        CloseButtonText = "Aceptar",
                                        XamlRoot = _labelInfo.XamlRoot
                                    };
                                    await dialog.ShowAsync();
                                });

                                // 🔥 Eliminar el pack
                                try
                                {
                                    // The deleted file is the one the rescan flagged, which may
                                    // differ from the newly added name.
                                    File.Delete(Path.Combine(resourcepacksDir, nombreSospechoso));
                                }
                                catch { }

                                return; // Ya no necesitamos seguir vigilando
                            }
                        }
                    }
                }
                catch
                {
                    // Ignora errores de acceso o de lectura mientras se usa el juego
                }

                System.Threading.Thread.Sleep(10000); // Esperar 10 segundos antes de volver a comprobar
            }
        }


        /// <summary>
        /// Counts pixels with alpha below 50 and flags the image when they exceed 80% of all
        /// pixels.
        /// </summary>
        private bool EsDemasiadoTransparente(Bitmap bmp)
        {
            int transparentes = 0;
            int totalPixeles = bmp.Width * bmp.Height;

            for (int x = 0; x < bmp.Width; x++)
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    var pixel = bmp.GetPixel(x, y);
                    if (pixel.A < 50)
                        transparentes++;
                }
            }

            // A 16×16 texture has 256 pixels: 205 faint pixels give 0.8008 and flag it, while 204
            // give 0.7969 and do not.
            double porcentajeTransparente = (double)transparentes / totalPixeles;
            return porcentajeTransparente > 0.8; // Si > 80% transparente, lo marcamos
        }
        
        /// <summary>
        /// Polls for CustomSkinLoader.json under .minecraft, up to 300 tries. It then rewrites the
        /// config's LocalSkin entry and copies the bundled default.png to
        /// LocalSkin/skins/&lt;name&gt;.png. The name comes from GetOfflineMinecraftUsername, the
        /// same one the launch session uses, matching the LocalSkin/skins/{USERNAME}.png pattern
        /// written into the config. Failures end as label messages.
        /// </summary>
        private async Task EsperarYEstablecerSkinAsync()
        {
            string carpetaCSL = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "CustomSkinLoader");
            string pathJson = Path.Combine(carpetaCSL, "CustomSkinLoader.json");

            int intentos = 0;
            while (!File.Exists(pathJson) && intentos < 300)
            {
                await Task.Delay(100); // Espera 100ms hasta 30s
                intentos++;
            }

            if (!File.Exists(pathJson))
            {
                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "❌ No se detectó CustomSkinLoader.json tras iniciar el juego.");
                return;
            }

            // The config is rewritten before the skin file is copied. A copy failure below does
            // not undo the config change.
            ForzarRutaLocalSkinEnCustomSkinLoader();
            
            try
            {
                string gamerTag = GetOfflineMinecraftUsername();
                // The source is the app's bundled default skin. It is copied with overwrite, so it
                // replaces any earlier skin under that name.
                string skinOrigen = Path.Combine(AppContext.BaseDirectory, "Resources", ".minecraft", "Skins", "default.png");
                string destino = Path.Combine(carpetaCSL, "LocalSkin", "skins", $"{gamerTag}.png");
                Directory.CreateDirectory(Path.GetDirectoryName(destino)!);
                File.Copy(skinOrigen, destino, overwrite: true);
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(() => _labelInfo.Text = $"❌ Error al copiar la skin: {ex.Message}");
            }
        }

        /// <summary>
        /// Streams neoforge-&lt;version&gt;_mods.zip into the temp folder in 8 KB chunks, replaces
        /// .minecraft/mods with the extracted archive, then removes the zip. Any failure is shown
        /// on the label and in a dialog and is rethrown. The bar is hidden on both success and
        /// failure.
        /// </summary>
        private async Task DescargarYInstalarModsAsync(string versionNeoForge, ProgressBar barraProgreso)
        {
            try
            {
                string url = "https://game-server.example/files/neoforge-" + versionNeoForge + "_mods.zip";
                string carpetaDescargas = Path.Combine(Path.GetTempPath());
                string archivoRuta = Path.Combine(carpetaDescargas, versionNeoForge + "_mods.zip");
                string carpetaMinecraft = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");
                string carpetaMods = Path.Combine(carpetaMinecraft, "mods");

                await _dispatcher.EnqueueAsync(() =>
                {
                    _labelInfo.Text = "⬇️ Descargando mods para NeoForge " + versionNeoForge + "...";
                    barraProgreso.Visibility = Visibility.Visible;
                    barraProgreso.IsIndeterminate = false;
                    barraProgreso.Value = 0;
                });

                using (var http = new HttpClient())
                using (var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();

                    // Without a Content-Length the bar stays at 0 during the download. For
                    // example, 250,000 of 1,000,000 bytes read shows 25.0%.
                    var totalBytes = response.Content.Headers.ContentLength ?? -1L;
                    var canReportProgress = totalBytes != -1;

                    using var stream = await response.Content.ReadAsStreamAsync();
                    using var fileStream = new FileStream(archivoRuta, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);

                    var buffer = new byte[8192];
                    long totalRead = 0;
                    int read;

                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await fileStream.WriteAsync(buffer, 0, read);
                        totalRead += read;

                        if (canReportProgress)
                        {
                            double progress = (double)totalRead / totalBytes * 100;
                            // Each chunk awaits a UI round trip, so the download pace is tied to
                            // the dispatcher.
                            await _dispatcher.EnqueueAsync(() =>
                            {
                                barraProgreso.Value = progress;
                                _labelInfo.Text = $"⬇️ Descargando mods... ({progress:F1}%)";
                            });
                        }
                    }

                    await _dispatcher.EnqueueAsync(() =>
                    {
                        _labelInfo.Text = "📦 Instalando mods...";
                        barraProgreso.IsIndeterminate = true;
                    });

                    // Paso 1: Borrar carpeta mods
                    if (Directory.Exists(carpetaMods))
                        Directory.Delete(carpetaMods, true);

                    // Paso 2: Crear nueva carpeta mods
                    Directory.CreateDirectory(carpetaMods);

                    // Paso 3: Forzar cierre del FileStream
                    await fileStream.FlushAsync();
                    // The file was opened with FileShare.None, so it must be closed before
                    // ExtractToDirectory can open it for reading. The using declaration later
                    // disposes it again, which Dispose allows.
                    fileStream.Close();
                    fileStream.Dispose();

                    // Paso 4: Descomprimir el ZIP
                    ZipFile.ExtractToDirectory(archivoRuta, carpetaMods, true);

                    // Paso 5: Forzar liberación y luego eliminar el archivo
                    GC.Collect();
                    // Collecting and draining finalizers lets any unreferenced handles to the zip
                    // be released before the delete attempts.
                    GC.WaitForPendingFinalizers();

                    int intentos = 0;
                    // Up to 5 attempts, 500 ms apart, while an IOException reports the file still
                    // in use. A file that is already gone ends the loop at once.
                    while (File.Exists(archivoRuta) && intentos < 5)
                    {
                        try
                        {
                            File.Delete(archivoRuta);
                            break; // si se borra, salimos del bucle
                        }
                        catch (IOException)
                        {
                            await Task.Delay(500); // Esperar 0.5s y reintentar
                            intentos++;
                        }
                    }

                    // File.Delete does nothing for a missing file. If the retries gave up, this
                    // attempt's exception goes to the catch below.
                    File.Delete(archivoRuta);

                    await _dispatcher.EnqueueAsync(() =>
                    {
                        barraProgreso.IsIndeterminate = false;
                        barraProgreso.Value = 100;
                        _labelInfo.Text = $"✅ Mods instalados correctamente ({versionNeoForge}).";
                    });
                }
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(async () =>
                {
                    _labelInfo.Text = $"❌ Error al instalar mods: {ex.Message}";

                    var dialog = new ContentDialog
                    {
                        Title = "Error al instalar mods",
                        Content = $"❌ Error al instalar mods:\n{ex.Message}",
                        CloseButtonText = "Aceptar",
                        XamlRoot = _labelInfo.XamlRoot
                    };
                    await dialog.ShowAsync();
                });
                throw;
            }
            finally
            {
                await _dispatcher.EnqueueAsync(() =>
                {
                    barraProgreso.Visibility = Visibility.Collapsed;
                    barraProgreso.IsIndeterminate = false;
                });
            }
        }

        /// <summary>
        /// Deletes the top-level .jar files in .minecraft/mods and leaves other files and
        /// subfolders. Errors are shown on the label and in a dialog but not rethrown, so
        /// InstalarMinecraft carries on to the mods download.
        /// </summary>
        private async Task LimpiarMods()
        {
            try
            {
                string modsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "mods");

                if (Directory.Exists(modsPath))
                {
                    foreach (var file in Directory.GetFiles(modsPath, "*.jar"))
                    {
                        File.Delete(file);
                    }

                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "🧹 Carpeta de mods limpiada correctamente.");
                }
                else
                {
                    await _dispatcher.EnqueueAsync(() => _labelInfo.Text = "📁 No se encontró carpeta de mods. Se creará durante la instalación.");
                }
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(async () =>
                {
                    _labelInfo.Text = $"⚠️ Error al limpiar mods: {ex.Message}";

                    var dialog = new ContentDialog
                    {
                        Title = "Error al limpiar mods",
                        Content = $"⚠️ Error al limpiar mods:\n{ex.Message}",
                        CloseButtonText = "Aceptar",
                        XamlRoot = _labelInfo.XamlRoot
                    };

                    await dialog.ShowAsync();
                });
            }
        }

        /// <summary>
        /// Builds a resource pack zip in .minecraft/resourcepacks from
        /// .minecraft/skins/&lt;gamertag&gt;.png and returns early with a message if that skin is
        /// missing. The raw gamertag is used, unlike the sanitised offline name. Results and errors
        /// are reported only on the info label passed in.
        /// </summary>
        public async Task CrearResourcePackConSkin(TextBlock info, Microsoft.UI.Xaml.Controls.Image skinImage)
        {
            try
            {
                string gamerTag = Session.Usuario.Gamertag;
                string skinOrigen = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "skins", $"{gamerTag}.png");
                if (!File.Exists(skinOrigen))
                {
                    await _dispatcher.EnqueueAsync(() => info.Text = $"❌ No se encontró la skin '{gamerTag}.png' en Minecraft\\skins");
                    return;
                }

                // A new GUID per call keeps concurrent or leftover temp folders from mixing files.
                string carpetaTemp = Path.Combine(Path.GetTempPath(), $"DalletroSkinPack_{Guid.NewGuid()}");
                string rutaTextures = Path.Combine(carpetaTemp, "assets", "minecraft", "textures", "entity");
                Directory.CreateDirectory(rutaTextures);

                // The same skin replaces both default player textures, so whichever model a player
                // has shows this image.
                File.Copy(skinOrigen, Path.Combine(rutaTextures, "steve.png"), true);
                File.Copy(skinOrigen, Path.Combine(rutaTextures, "alex.png"), true);

                string rutaPackPng = Path.Combine(carpetaTemp, "pack.png");

                // Descargar la imagen de vista previa
                if (skinImage.Source is BitmapImage bmpImage && bmpImage.UriSource != null)
                {
                    // The preview is used as pack.png only when it is a BitmapImage with a
                    // UriSource. Otherwise the pack has no icon.
                    using var client = new HttpClient();
                    var buffer = await client.GetByteArrayAsync(bmpImage.UriSource);
                    await File.WriteAllBytesAsync(rutaPackPng, buffer);
                }

                // Declares pack_format 16 and accepts formats 16 through 99. Neither this text nor
                // the pack's textures/entity entries match any rule in DetectarXrayPack.
                string mcmeta = @"{
                  ""pack"": {
                    ""pack_format"": 16,
                    ""description"": ""Skin personalizada de Dalletro"",
                    ""supported_formats"": {
                      ""min_inclusive"": 16,
                      ""max_inclusive"": 99
                    }
                  }
                }";
                File.WriteAllText(Path.Combine(carpetaTemp, "pack.mcmeta"), mcmeta);

                string resourcepacksDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "resourcepacks");
                Directory.CreateDirectory(resourcepacksDir);

                string zipDestino = Path.Combine(resourcepacksDir, "DalletroSkinPack.zip");
                // CreateFromDirectory throws when the target file exists, so any previous pack is
                // deleted first.
                if (File.Exists(zipDestino)) File.Delete(zipDestino);
                ZipFile.CreateFromDirectory(carpetaTemp, zipDestino);

                // The temp folder is removed only after the zip is written. An earlier exception
                // leaves it behind.
                Directory.Delete(carpetaTemp, true);

                await _dispatcher.EnqueueAsync(() => info.Text = "✅ Resource pack creado correctamente.");
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(() => info.Text = $"❌ Error al crear el resource pack: {ex.Message}");
            }
        }

        /// <summary>
        /// Parses CustomSkinLoader.json with Newtonsoft and finds the first loadlist entry named
        /// LocalSkin. It points that entry's skin, cape and elytra at
        /// LocalSkin/&lt;kind&gt;/{USERNAME}.png, sets the model to auto, turns PNG checks off and
        /// moves the entry to index 0. Without a loadlist array or a LocalSkin entry, the file is
        /// left untouched. Errors are reported through a queued dialog.
        /// </summary>
        private void ForzarRutaLocalSkinEnCustomSkinLoader()
        {
            try
            {
                string rutaConfig = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "CustomSkinLoader", "CustomSkinLoader.json");
                if (!File.Exists(rutaConfig)) return;

                // ✅ Leer sin BOM
                string contenido = File.ReadAllText(rutaConfig);
                dynamic json = JsonConvert.DeserializeObject(contenido);

                // A missing loadlist yields null on the dynamic object, which fails the pattern
                // and returns.
                if (json.loadlist is not JArray loadlist) return;

                dynamic entradaLocalSkin = null;

                foreach (var entrada in loadlist)
                {
                    // The lookup stops at the first matching entry, so any further LocalSkin
                    // entries are left unchanged.
                    if ((string)entrada["name"] == "LocalSkin")
                    {
                        entrada["skin"] = "LocalSkin/skins/{USERNAME}.png";
                        entrada["model"] = "auto";
                        entrada["checkPNG"] = false;
                        entrada["cape"] = "LocalSkin/capes/{USERNAME}.png";
                        entrada["elytra"] = "LocalSkin/elytras/{USERNAME}.png";
                        entradaLocalSkin = entrada;
                        break;
                    }
                }

                if (entradaLocalSkin == null) return;

                // Removing and reinserting the same token moves it, and the edits made above stay
                // on it.
                loadlist.Remove(entradaLocalSkin);
                loadlist.Insert(0, entradaLocalSkin);

                // ✅ Guardar sin BOM
                string nuevoContenido = JsonConvert.SerializeObject(json, Formatting.Indented);
                // The whole document is re-serialised with indentation, so the file's formatting
                // changes even where values do not.
                File.WriteAllText(rutaConfig, nuevoContenido);
            }
            catch (Exception ex)
            {
                // Manejar error si es necesario
                _dispatcher.TryEnqueue(async () =>
                {
                    var dialog = new ContentDialog
                    {
                        Title = "Error al modificar CustomSkinLoader",
                        Content = $"❌ Error al modificar CustomSkinLoader.json:\n{ex.Message}",
                        CloseButtonText = "Aceptar",
                        XamlRoot = _labelInfo.XamlRoot
                    };
                    await dialog.ShowAsync();
                });
            }
        }
        
        /// <summary>
        /// Shows the bundled default.png in the preview, copies it to
        /// .minecraft/skins/&lt;gamertag&gt;.png, then builds the resource pack from that copy. A
        /// missing bundled file ends with a message and changes nothing.
        /// </summary>
        public async Task EstablecerSkinPorDefecto(Microsoft.UI.Xaml.Controls.Image preview, TextBlock info)
        {
            try
            {
                var gamerTag = Session.Usuario.Gamertag;
                string skinPorDefecto = Path.Combine(AppContext.BaseDirectory, "Resources",  "Minecraft", "Skins", "default.png");

                if (!File.Exists(skinPorDefecto))
                {
                    await _dispatcher.EnqueueAsync(() => info.Text = "❌ No se encontró la skin por defecto.");
                    return;
                }

                // Establecer como skin actual
                using var stream = new FileStream(skinPorDefecto, FileMode.Open, FileAccess.Read);
                var bitmap = new BitmapImage();
                // BitmapImage.SetSourceAsync takes a random-access stream, so the FileStream is
                // wrapped with AsRandomAccessStream.
                await bitmap.SetSourceAsync(stream.AsRandomAccessStream());

                // The preview source is set from a stream, so it has no UriSource, and the pack
                // built below gets no pack.png.
                await _dispatcher.EnqueueAsync(() => preview.Source = bitmap);

                // Copiar como skin del jugador
                string destino = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "skins", $"{gamerTag}.png");

                Directory.CreateDirectory(Path.GetDirectoryName(destino)!);
                // The copy must come first, because CrearResourcePackConSkin reads the skin from
                // this folder and stops when it is missing.
                File.Copy(skinPorDefecto, destino, overwrite: true);

                // Errors from the pack step are reported on the same info label by that method and
                // never reach the catch below.
                await CrearResourcePackConSkin(info, preview);
            }
            catch (Exception ex)
            {
                await _dispatcher.EnqueueAsync(() => info.Text = $"❌ Error al establecer skin por defecto: {ex.Message}");
            }
        }
        
    }
}
