using CmlLib.Core;
using CmlLib.Core.Auth;
using CmlLib.Core.Installer.Forge;
using CmlLib.Core.ProcessBuilder;
using CommunityToolkit.WinUI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services.Info;
using WinRT;
using FileMode = System.IO.FileMode;
using Image = Microsoft.UI.Xaml.Controls.Image;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace LandaBex.Helpers
{
    /// <summary>
    /// Keeps the version pins, the Java path and the UI handles that the install, launch and skin
    /// methods share. Most paths are rebuilt from the ApplicationData folder on every call, so
    /// nothing here caches filesystem state except _rutaJava.
    /// </summary>
    public class MinecraftLauncherHelper
    {
        /// <summary>
        /// Status line for most messages; its XamlRoot also hosts every ContentDialog this class
        /// opens, so it must be in a loaded visual tree when a dialog is shown. InstalarMinecraft
        /// replaces it with its own argument.
        /// </summary>
        private TextBlock _labelInfo;
        /// <summary>
        /// Stays null until InstalarMinecraft assigns it; DescargarJavaAsync and the mod-cleanup
        /// steps write to it.
        /// </summary>
        private ProgressBar _progressBar;
        /// <summary>
        /// UI-thread queue; any control change made from a pool thread or after an await goes
        /// through it.
        /// </summary>
        private readonly DispatcherQueue _dispatcher;

        /// <summary>
        /// Full path to the bundled java.exe, or an empty string when it is not on disk. It is
        /// passed as JavaPath both to the NeoForge installer and to the launch options.
        /// </summary>
        private string _rutaJava = "";

        /// <summary>
        /// Vanilla version id; it is also the folder and jar name that VerificarVersionInstalada
        /// and VerificarInstalacionMinecraft look for under versions.
        /// </summary>
        private string _versionMinecraft = "1.21.4";
        public string VersionMinecraft { get { return _versionMinecraft; } }
        /// <summary>
        /// LanzarMinecraft prefixes "neoforge-" to this value to get the version it launches, and
        /// the mods archive name on the host is built from it.
        /// </summary>
        private string _versionNeoForge = "21.4.147";
        public string VersionNeoForge { get { return _versionNeoForge; } }
        /// <summary>
        /// Name of the top-level folder the JDK archive unpacks into under .minecraft/java; both
        /// ObtenerRutaJava and DescargarJavaAsync expect bin/java.exe inside it, so it has to match
        /// the archive layout.
        /// </summary>
        private readonly string _versionJava = "jdk-21.0.7+6";
        /// <summary>
        /// The JDK archive is fetched whole into memory by DescargarJavaAsync, with no progress
        /// reporting.
        /// </summary>
        private readonly string _urlZipJava = "https://launcher-host.example/files/OpenJDK21U-jdk_x64_windows_hotspot_21.0.7_6.zip";
        /// <summary>
        /// Probes for Java right away, so _rutaJava holds the path if the JDK is already installed
        /// even when the user launches without reinstalling. The progress bar is not set here.
        /// </summary>
        public MinecraftLauncherHelper(TextBlock labelInfo, DispatcherQueue dispatcher)
        {
            _labelInfo = labelInfo;
            _dispatcher = dispatcher;

            ObtenerRutaJava();
        }

        /// <summary>
        /// Makes sure .minecraft exists and can be listed. A missing folder is created, and listing
        /// an existing one serves as an access probe.
        /// </summary>
        static void ValidarCarpetaMinecraft()
        {
            string rutaMinecraft = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");

            try
            {
                if (!Directory.Exists(rutaMinecraft))
                {
                    Directory.CreateDirectory(rutaMinecraft);
                }
                else
                {
                    // Intentar listar el contenido (si hay problemas, el acceso fallará)
                    var _ = Directory.GetFiles(rutaMinecraft);
                }
                                    
            }
            catch (IOException)
            {
                // On an IOException the whole folder, with everything in it, is removed
                // recursively and then recreated empty.
                Directory.Delete(rutaMinecraft, true);
                Directory.CreateDirectory(rutaMinecraft);
            }
            catch (UnauthorizedAccessException)
            {
                // An access failure is only written to the console; the folder is left as it is
                // and no exception leaves the method.
                Console.WriteLine("No se puede acceder a la carpeta Minecraft. Ejecuta el launcher como administrador.\"");
            }
        }
        /// <summary>
        /// Reports a usable install only when three things exist: .minecraft,
        /// launcher_profiles.json inside it, and at least one .jar directly in mods. The body has
        /// no await, so it finishes synchronously. Any exception, for example a denied listing,
        /// becomes false.
        /// </summary>
        public async Task<bool> InstalacionCompletaMinecraft()
        {
            try
            {
                string rutaMinecraft = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    ".minecraft"
                );

                // 1. Comprobar que .minecraft existe
                if (!Directory.Exists(rutaMinecraft))
                    return false;

                // 2. Comprobar que launcher_profiles.json existe
                string launcherProfiles = Path.Combine(rutaMinecraft, "launcher_profiles.json");
                if (!File.Exists(launcherProfiles))
                    return false;

                // 3. Comprobar que la carpeta mods existe y contiene archivos .jar
                string rutaMods = Path.Combine(rutaMinecraft, "mods");
                if (!Directory.Exists(rutaMods))
                    return false;

                // TopDirectoryOnly means jars only inside subfolders of mods do not count; a mods
                // folder holding just mods/extra/a.jar yields false.
                string[] mods = Directory.GetFiles(rutaMods, "*.jar", SearchOption.TopDirectoryOnly);
                if (mods.Length == 0)
                    return false;

                // ✅ Todo en orden
                return true;
            }
            catch (Exception ex)
            {
                // Errors are written to the console only and turn into a "not installed" result.
                Console.WriteLine("⚠️ Error comprobando instalación: " + ex.Message);
                return false;
            }
        }


        //Checheo que Minecraft esta instalado y el idioma de las traducciones solo para mostrar el boton de Descargar sino es visible pues ya pulsale a jugar que esta instalado todo el metodo hace lo necesario descarga, mods en minecraft ect.
        public async Task<bool> MinecraftInstalado()
        {
            // The result is true only when the folder exists and the full check passes. Example:
            // no .minecraft gives false; .minecraft with an empty mods folder gives false from the
            // inner check; all three items present gives true.
            string rutaMinecraft = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ".minecraft"
            );

            if (Directory.Exists(rutaMinecraft))
            {
                bool InstalacionOk = await InstalacionCompletaMinecraft();
                if (!InstalacionOk)
                {
                    return false;
                }
            }

            return Directory.Exists(rutaMinecraft);
        }
        /// <summary>
        /// Deletes a folder tree item by item while writing counts to the console, and returns
        /// whether the root is gone afterwards. A path that does not exist returns false at once.
        /// Failures on single items are logged and skipped, so one locked file does not stop the
        /// rest. There is no await inside, so it runs synchronously on the caller's thread.
        /// </summary>
        public async Task<bool> BorrarCarpetaProgresivamenteAsync(string rutaObjetivo)
        {
            try
            {
                if (!Directory.Exists(rutaObjetivo))
                    return false;

                // Both listings are snapshots taken once; entries created later are not counted,
                // although the final recursive delete of the root still catches them.
                var archivos = Directory.GetFiles(rutaObjetivo, "*", SearchOption.AllDirectories);
                var carpetas = Directory.GetDirectories(rutaObjetivo, "*", SearchOption.AllDirectories);

                // The total is used only in the progress messages, never to decide anything.
                int totalElementos = archivos.Length + carpetas.Length;
                int contador = 0;

                Console.WriteLine("🧹 Iniciando eliminación progresiva de: " + rutaObjetivo);
                Console.WriteLine($"Total de elementos: {totalElementos}");
                              

                // 1️⃣ Borrar archivos primero
                foreach (var archivo in archivos)
                {
                    try
                    {
                        // Clearing the attributes removes ReadOnly, which would otherwise make
                        // File.Delete throw UnauthorizedAccessException.
                        File.SetAttributes(archivo, FileAttributes.Normal);
                        File.Delete(archivo);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("⚠️ No se pudo eliminar archivo: " + archivo + " → " + ex.Message);
                    }

                    contador++;
                    // A line is logged every 20 files; with 45 files that happens at 20 and 40.
                    if (contador % 20 == 0)
                        Console.WriteLine($"🧹 Eliminando archivos... ({contador}/{totalElementos})");
                }

                // 2️⃣ Borrar carpetas desde las más profundas
                foreach (var carpeta in carpetas.Reverse())
                {
                    try
                    {
                        Directory.Delete(carpeta, true);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("⚠️ No se pudo eliminar carpeta: " + carpeta + " → " + ex.Message);
                    }

                    contador++;
                    // The counter continues from the file count, so folder messages appear each
                    // time the combined total reaches a multiple of 10.
                    if (contador % 10 == 0)
                        Console.WriteLine($"📁 Eliminando carpetas... ({contador}/{totalElementos})");
                }

                // 3️⃣ Intentar eliminar la carpeta raíz al final
                try
                {
                    // A recursive delete of the root clears whatever the earlier passes left, such
                    // as items that failed or appeared after the listing.
                    Directory.Delete(rutaObjetivo, true);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("⚠️ No se pudo eliminar carpeta raíz: " + ex.Message);
                }

                // Success is judged by whether the folder still exists, not by whether any step
                // reported an error.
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

        #region METODOS PARA INSTALAR MINECRAFT, JAVA Y NEOFORGE

        //Este metodo lo ejecuta el boton Iniciar Minecraft 
        public async Task LanzarMinecraft()
        {
            // Launch sequence: ensure the profiles file, run the X-ray check with a confirmation
            // dialog, start the game process, start the skin patch without awaiting it, then find
            // the game's java process and start the pack watcher on a pool thread. Any exception
            // from these steps ends up as a message in the status label.
            try
            {  // 🧪 Crear launcher_profiles.json desde código
                // This call is not awaited. Its file write runs before its first await, so the
                // file exists when the call returns, but its status message can land after later
                // ones.
                CrearLauncherProfilesSiNoExiste();

                // ✅ COMPROBAR RESOURCE PACK ANTES DE TODO                
                if (DetectarXrayPack(out string nombrePackSospechoso))
                {
                    // Cancel is the default button, so pressing Enter does not launch the game.
                    var dialog = new ContentDialog
                    {
                        Title = "❌ Posible trampa detectada",
                        Content =
                    $"🚨 Se ha detectado un resource pack potencialmente ilegal: {nombrePackSospechoso}\n\n" +
                    "Este pack presenta indicios claros de ser un Xray o similar (modificaciones visuales para obtener ventaja).\n\n" +
                    "⚠️ Si decides continuar, se eliminará automáticamente este pack del sistema.\n" +
                    "🚫 Además, si vuelves a colocarlo mientras el juego está abierto,\n" +
                    "serás baneado permanentemente del servidor sin apelación.\n\n" +
                    "¿Deseas continuar y lanzar el juego?",
                        PrimaryButtonText = "Continuar",
                        CloseButtonText = "Cancelar",
                        DefaultButton = ContentDialogButton.Close,
                        XamlRoot = _labelInfo.XamlRoot
                    };

                    var result = await dialog.ShowAsync();

                    // Closing or cancelling the dialog gives None. Only the pack DetectarXrayPack
                    // returned is deleted, because that method stops at its first match.
                    if (result == ContentDialogResult.None)
                    {
                        await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "❌ Lanzamiento cancelado por seguridad.");
                        return; // ⛔ DETENER el lanzamiento
                    }
                    else if (result == ContentDialogResult.Primary)
                    {
                        // 🗑️ Eliminar el resourcepack sospechoso
                        try
                        {
                            string rutaResourcepacks = Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                ".minecraft", "resourcepacks");
                            // DetectarXrayPack returns only the file name, so it is joined back to
                            // the resourcepacks folder here.
                            File.Delete(Path.Combine(rutaResourcepacks, nombrePackSospechoso));
                        }
                        catch (Exception exLimpieza)
                        {
                            // If the flagged pack cannot be removed, the launch stops after this
                            // dialog.
                            var errorDialog = new ContentDialog
                            {
                                Title = "Error",
                                Content = $"⚠️ No se pudo eliminar el pack sospechoso:\n{exLimpieza.Message}",
                                CloseButtonText = "Aceptar",
                                XamlRoot = _labelInfo.XamlRoot
                            };
                            await errorDialog.ShowAsync();
                            return;
                        }
                    }
                }

                // ✅ Lanzar Minecraft si ya se eliminó el pack o no había problemas
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "🚀 Iniciando Minecraft...");
                              

                //Datos para iniciar el juego
                string versionForge = $"neoforge-{_versionNeoForge}";
                // CmlLib resolves the game folder on its own here, while the rest of the class
                // builds .minecraft paths under ApplicationData by hand. Both have to point at the
                // same folder for the install checks and the launch to agree.
                var path = new MinecraftPath();
                var launcher = new MinecraftLauncher(path);

                // The offline session uses the shared user's gamertag, and no online
                // authentication takes place. EsperarYEstablecerSkinAsync names the skin file
                // after the same gamertag.
                var session = MSession.CreateOfflineSession(Session.Usuario.Gamertag);
                // JavaPath may be empty when no JDK was found. The heap cap is 4096 MB, and the
                // server address and port make the game join that server as soon as it starts.
                var options = new MLaunchOption
                {
                    Session = session,
                    JavaPath = _rutaJava,
                    MaximumRamMb = 4096, //Giga de ram que quieres darle al minecraft                    
                    FullScreen = true,// Le indicamos que quiere el Maximizado del juego
                    ServerIp = "launcher-host.example",// Le indicamos la ip del servidor para que conecte directamente al servidor
                    ServerPort = 25565 //Le indicados el puerto por el cual se conecta al servidor.
                };

                // 🔁 Usa CreateProcessAsync en lugar de LaunchAsync
                Process javaProceso = await launcher.CreateProcessAsync(versionForge, options);
              

                // These settings must be in place before Start. In .NET, CreateNoWindow only takes
                // effect when UseShellExecute is false.
                javaProceso.StartInfo.CreateNoWindow = true;
                javaProceso.StartInfo.UseShellExecute = false; // ✅ Obligatorio para ocultar
                javaProceso.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                              
                javaProceso.Start();
               

                // Success here only means the process started; the game window may not exist yet.
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = $"✅ Minecraft lanzado con {versionForge}");

                // The discarded task runs alongside the rest of this method and may poll for up to
                // about 30 s; its errors are shown in the label.
                _ = EsperarYEstablecerSkinAsync();

                // The 3 s delay plus the 10 s default search timeout gives the game window roughly
                // 13 s to appear before the watcher is given up.
                await Task.Delay(3000); // Espera 3 segundos antes de buscar java.exe

                // The handle from CreateProcessAsync is replaced by a search of running java
                // processes by window title. The search blocks, so it runs on the thread pool to
                // keep the UI free. It can return any java process whose window title contains
                // "Minecraft", not necessarily the one started above.
                javaProceso = await Task.Run(() => EsperarProcesoJava());


                if (javaProceso != null)
                {
                    // The watcher runs unawaited on the thread pool until the game exits or a
                    // flagged pack makes it stop.
                    Task.Run(() => MonitorearPacksMientrasSeJuega(javaProceso));
                }
                else
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    _labelInfo.Text = "⚠️ No se pudo detectar el proceso real de Minecraft (java.exe). No se aplicará vigilancia anti-Xray.");
                }
            }
            catch (Exception ex)
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = $"❌ Error al lanzar Minecraft: {ex.Message}");
            }
        }
        /// <summary>
        /// Checks only the exact expected java.exe under .minecraft/java; PATH and JAVA_HOME are
        /// not consulted. It sets and returns _rutaJava. On an exception it writes the label
        /// directly, so the message is only shown properly when this runs on the UI thread, as it
        /// does from the constructor.
        /// </summary>
        private string ObtenerRutaJava()
        {
            try
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string rutaJava = Path.Combine(appData, ".minecraft", "java");
                string javaExe = Path.Combine(rutaJava, _versionJava, "bin", "java.exe");
                // An empty string means "not found"; callers test the result with IsNullOrEmpty.
                _rutaJava = File.Exists(javaExe) ? javaExe : string.Empty;                
            }
            catch (Exception ex)
            {                
                _labelInfo.Text = ex.Message;
            }
            return _rutaJava;
        }
        /// <summary>
        /// Returns true when Java is already present or could be downloaded. On false the label
        /// already explains the failure and the caller stops its install.
        /// </summary>
        private async Task<bool> VerificarYPrepararJavaAsync()
        {
            // Intenta obtener la ruta de Java
            _rutaJava = ObtenerRutaJava();

            // Si no se encuentra, intenta descargarlo
            if (string.IsNullOrEmpty(_rutaJava) || !File.Exists(_rutaJava))
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "☕ Java no encontrado. Preparando descarga...");

                // Descarga Java OpenJDK 21
                _rutaJava = await DescargarJavaAsync();

                // Si sigue sin estar disponible, notifica y sale
                if (string.IsNullOrEmpty(_rutaJava))
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "❌ No se pudo instalar Java.");
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Returns the java.exe path, or null when the download, the extraction or the final check
        /// fails. It uses _progressBar, so it needs InstalarMinecraft to have set that field first.
        /// </summary>
        private async Task<string> DescargarJavaAsync()
        {
            try
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string rutaJava = Path.Combine(appData, ".minecraft", "java");
                string rutaFinal = Path.Combine(rutaJava, _versionJava, "bin", "java.exe");
                // The temporary archive has a fixed name in the temp folder, so each download
                // overwrites the previous one.
                string rutaZipTemp = Path.Combine(Path.GetTempPath(), "java_temp.zip");

                // Verifica si Java ya existe
                if (File.Exists(rutaFinal))
                {
                    // An existing JDK is reported and reused without downloading anything.
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        _labelInfo.Visibility = Visibility.Visible;                        
                        _labelInfo.Text = "✅ Java ya está instalado.";
                    });
                    return rutaFinal;
                }

                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _labelInfo.Visibility = Visibility.Visible;
                    _progressBar.Visibility = Visibility.Visible;
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "⬇️ Descargando Java...";
                });

                using (HttpClient http = new HttpClient())
                {
                    // The archive is read fully into memory before it is written, which is why the
                    // bar stays indeterminate here.
                    var data = await http.GetByteArrayAsync(_urlZipJava);
                    await File.WriteAllBytesAsync(rutaZipTemp, data);

                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "📦 Descomprimiendo Java...");
                    // Overwriting lets an earlier partial extraction be replaced instead of making
                    // this call fail.
                    ZipFile.ExtractToDirectory(rutaZipTemp, rutaJava, overwriteFiles: true);

                    // Elimina el ZIP temporal
                    File.Delete(rutaZipTemp);

                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        _labelInfo.Text = "✅ Java instalado correctamente.";
                        _progressBar.IsIndeterminate = false;
                        _progressBar.Visibility = Visibility.Collapsed;
                    });

                    // Extraction can succeed and still give null when the archive layout does not
                    // produce _versionJava/bin/java.exe.
                    return File.Exists(rutaFinal) ? rutaFinal : null;
                }
            }
            catch (Exception ex)
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _labelInfo.Visibility = Visibility.Visible;
                    _labelInfo.Text = "❌ Error al instalar Java: " + ex.Message;
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility = Visibility.Collapsed;
                });

                // A null result makes VerificarYPrepararJavaAsync report failure and stop the
                // install.
                return null;
            }
        }

        /// <summary>
        /// Full install in a fixed order: bind the UI, create .minecraft, Java, vanilla, profile
        /// and language files, NeoForge, mod cleanup, mod download. Java comes before NeoForge
        /// because the NeoForge installer is given _rutaJava. NeoForge and mod failures are
        /// rethrown and end up in the outer catch, which skips the remaining steps.
        /// </summary>
        public async Task InstalarMinecraft(TextBlock labelInfo, ProgressBar barraProgreso)
        {
            try
            {
                // The label passed here replaces the one from the constructor for every later
                // message, including launch messages and dialog hosting.
                _labelInfo = labelInfo;
                _progressBar = barraProgreso;
                
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _labelInfo.Visibility = Visibility.Visible;
                    _progressBar.Visibility = Visibility.Visible;
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "⚙️ Preparando instalación de Minecraft...";
                });                

                // 📁 Ruta base de Minecraft
                string rutaBase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");
                // CreateDirectory does nothing when the folder already exists, so this is safe to
                // repeat on reinstalls.
                Directory.CreateDirectory(rutaBase);

                // ☕ Comprobar o descargar Java
                if (!await VerificarYPrepararJavaAsync())
                    return;

                // ✅ Instalar versión base si no existe                
                if (!VerificarVersionInstalada(_versionMinecraft))
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {                        
                        _progressBar.IsIndeterminate = true;
                        _labelInfo.Text = $"⬇️ Descargando Minecraft {_versionMinecraft}...";

                    });

                    try
                    {
                        var path = new MinecraftPath();

                        // Inicializar el launcher con esa ruta
                        var launcher = new MinecraftLauncher(path);

                        // InstallAsync fetches the version files into the folder CmlLib resolves
                        // for MinecraftPath.
                        await launcher.InstallAsync(_versionMinecraft);

                        await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                        {
                            _labelInfo.Text = $"✅ Minecraft {_versionMinecraft} instalado correctamente.";
                            
                        });
                    }
                    catch (Exception ex)
                    {
                        await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                        {
                            _labelInfo.Text = $"❌ Error instalando Minecraft: {ex.Message}";
                        });
                        // On a vanilla install failure the method returns before touching
                        // profiles, NeoForge or mods.
                        return;
                    }

                }
                else
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        _labelInfo.Text = $"✅ Minecraft {_versionMinecraft} ya está instalado.";
                    });
                }

                //Inicializo el fichero json para que no de error de Minecraft para el inicio de seison de la cuenta
                CrearLauncherProfilesSiNoExiste();

                //Establezco el idioma para cuando inicie el juego que ponga por defecto el español sino pues este esta en Ingles
                EstablecerIdiomaPredeterminado();

                //Instalar el NeoForge que es otro mod para inicar el juego el cual lleva los mods del team
                await InstallNeoForge(_versionNeoForge, barraProgreso);

                // Limpieza previa de mods obsoletos
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "🧹 Limpiando carpeta de mods...";
                });
                // Removes the loose .jar files; a failure shows a dialog but does not stop the
                // install.
                await LimpiarMods(); // Esto borra los .jar de la carpeta de mods

                // Descarga y extracción de mods (.zip actualizado)
                await DescargarYInstalarModsAsync(_versionNeoForge, barraProgreso);               

                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "🌐 Configurando idioma del juego...";
                });              

                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _progressBar.IsIndeterminate = true;
                    _labelInfo.Text = "🧾 Verificando perfil del launcher...";
                });

                // Sets the bar to 100 and then collapses it, leaving only the completion text
                // visible.
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Value = 100;
                    _progressBar.Visibility = Visibility.Collapsed;
                    _labelInfo.Text = "🎮 Instalación completada correctamente. Listo para jugar.";
                });
            }
            catch (Exception ex)
            {
                // Reached by rethrown NeoForge or mod failures and by any other exception; the bar
                // is hidden so the screen does not stay in a busy state.
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _labelInfo.Text = $"❌ Error inesperado durante la instalación: {ex.Message}";
                    _progressBar.IsIndeterminate = false;
                    _progressBar.Visibility = Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// Installed means only that .minecraft/versions/&lt;versionId&gt; exists as a folder.
        /// Example: "1.21.4" checks .minecraft/versions/1.21.4, with no look at the files inside.
        /// </summary>
        public bool VerificarVersionInstalada(string versionId)
        {
            string rutaVersiones = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ".minecraft",
                "versions",
                versionId
            );

            return Directory.Exists(rutaVersiones);
        }
        /// <summary>
        /// Installs NeoForge through CmlLib's NeoForgeInstaller with the bundled Java and shows
        /// per-file and byte progress. The parameter drives the installed check and the messages,
        /// while the installed version comes from _versionNeoForge. Failures are shown, logged and
        /// rethrown, and the bar is hidden in finally either way.
        /// </summary>
        private async Task InstallNeoForge(string versionForge, ProgressBar barraProgreso)
        {
            if (!VerificarVersionInstalada(versionForge))
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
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
                    var installer = new NeoForgeInstaller(launcher);

                    var installOptions = new ForgeInstallOptions
                    {
                        JavaPath = _rutaJava,
                        SkipIfAlreadyInstalled = true,

                        FileProgress = new Progress<CmlLib.Core.Installers.InstallerProgressChangedEventArgs>(e =>
                        {
                            // Mostramos el nombre del archivo o acción actual
                            _dispatcher.TryEnqueue(() =>
                            {
                                // TryEnqueue queues the update without waiting, so fast callbacks
                                // can pile up on the UI queue; only the newest name stays on
                                // screen.
                                _labelInfo.Text = $"📦 Instalando archivo: {e.Name}";
                            });
                        }),

                        ByteProgress = new Progress<CmlLib.Core.ByteProgress>(e =>
                        {
                            // A zero or unknown total is skipped, which avoids dividing by zero.
                            if (e.TotalBytes > 0)
                            {
                                // Example: 5,000,000 of 20,000,000 bytes gives 25.0 for the bar's
                                // default 0 to 100 range.
                                double progress = 100.0 * e.ProgressedBytes / e.TotalBytes;
                                _dispatcher.TryEnqueue(() =>
                                {
                                    // Aquí actualizas la barra de progreso
                                    barraProgreso.Value = progress;
                                });
                            }
                        })
                    };

                    await installer.Install(_versionNeoForge, installOptions);

                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        _labelInfo.Text = $"✅ NeoForge {versionForge} instalado correctamente.";
                    });
                }
                catch (Exception ex)
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        _labelInfo.Text = $"❌ Error instalando NeoForge: {ex.Message}";
                    });

                    Console.WriteLine(ex);
                    // Rethrowing lets InstalarMinecraft skip the mod steps after a failed NeoForge
                    // install.
                    throw;
                }
                finally
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        barraProgreso.Visibility = Visibility.Collapsed;
                        barraProgreso.IsIndeterminate = false;
                    });
                }
            }
            else
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _labelInfo.Text = $"✅ NeoForge {versionForge} ya está instalado.";
                });
            }
        }
        /// <summary>
        /// Picks the start button's text and colour from a single test: .minecraft exists and
        /// versions/&lt;v&gt;/&lt;v&gt;.jar is present. NeoForge and mods are not checked, so a
        /// vanilla-only install still shows "Iniciar". The button is shown and enabled in both
        /// cases, using the dispatcher passed in rather than the field.
        /// </summary>
        public async Task VerificarInstalacionMinecraft(Button iniciar, TextBlock info, DispatcherQueue dispatcher)
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string rutaMinecraft = Path.Combine(appData, ".minecraft");
            string versionRequerida = _versionMinecraft;
            string rutaVersion = Path.Combine(rutaMinecraft, "versions", versionRequerida, versionRequerida + ".jar");

            bool necesitaInstalar = true;

            if (Directory.Exists(rutaMinecraft) && File.Exists(rutaVersion))
                necesitaInstalar = false;

            await DispatcherQueueExtensions.EnqueueAsync(dispatcher, () =>
            {
                iniciar.Visibility = Visibility.Visible;
                iniciar.Content = necesitaInstalar ? "Instalar Minecraft" : "Iniciar Minecraft";
                iniciar.Background = new SolidColorBrush(necesitaInstalar ? Microsoft.UI.Colors.DarkRed : Microsoft.UI.Colors.DarkGreen);
                iniciar.IsEnabled = true;
            });
        }
        /// <summary>
        /// Vanilla-only install with its own progress handling. Unlike the step inside
        /// InstalarMinecraft, its errors are logged and swallowed, and the bar is always collapsed
        /// in finally.
        /// </summary>
        private async Task InstalarMinecraftVanilla()
        {
            if (!VerificarVersionInstalada(_versionMinecraft))
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _labelInfo.Text = $"⬇️ Descargando Minecraft {_versionMinecraft}...";
                    _progressBar.Visibility = Visibility.Visible;
                    _progressBar.IsIndeterminate = true;
                });

                try
                {
                    var path = new MinecraftPath();
                    var launcher = new MinecraftLauncher(path);


                    var options = new MLaunchOption
                    {
                        Session = MSession.CreateOfflineSession(Session.Usuario.Gamertag),
                        JavaPath = _rutaJava,
                        MaximumRamMb = 4096
                    };

                    await launcher.InstallAsync(_versionMinecraft);

                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        _labelInfo.Text = $"✅ Minecraft {_versionMinecraft} instalado correctamente.";
                    });
                }
                catch (Exception ex)
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        _labelInfo.Text = $"❌ Error instalando Minecraft: {ex.Message}";
                    });
                    Console.WriteLine(ex);
                }
                finally
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    {
                        _progressBar.IsIndeterminate = false;
                        _progressBar.Visibility = Visibility.Collapsed;
                    });
                }
            }
            else
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _labelInfo.Text = $"✅ Minecraft {_versionMinecraft} ya está instalado.";
                });
            }
        }
        /// <summary>
        /// async void: it cannot be awaited, and any exception is handled inside. A language is
        /// written only when options.txt has no "lang:" text anywhere. Example: a file containing
        /// "lang:en_us" is left as is, and a file without any lang key gets "lang:es_es" appended.
        /// </summary>
        private async void EstablecerIdiomaPredeterminado()
        {
            try
            {
                string rutaOptions = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "options.txt");

                if (!File.Exists(rutaOptions))
                {
                    // A missing options.txt is created with just the language key;
                    // File.WriteAllText throws if .minecraft itself is missing, which the catch
                    // reports.
                    File.WriteAllText(rutaOptions, "lang:es_es\n");
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "🌐 Idioma predeterminado establecido en español (es_es).");
                }
                else
                {
                    string contenido = File.ReadAllText(rutaOptions);
                    if (!contenido.Contains("lang:"))
                    {
                        // The leading newline keeps the new key from joining the last line when
                        // the file does not end with one.
                        File.AppendAllText(rutaOptions, "\nlang:es_es\n");
                        await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "🌐 Idioma predeterminado añadido a options.txt.");
                    }
                    else
                    {
                        await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "✅ Idioma ya configurado en options.txt.");
                    }
                }
            }
            catch (Exception ex)
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = $"❌ Error al establecer idioma: {ex.Message}");
            }
        }
        /// <summary>
        /// Writes a minimal profiles JSON only when none exists and never changes an existing file.
        /// If .minecraft is missing, the write throws and only the label reports it, since the
        /// method is async void and catches everything.
        /// </summary>
        private async void CrearLauncherProfilesSiNoExiste()
        {
            try
            {
                string path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    ".minecraft",
                    "launcher_profiles.json");

                if (!File.Exists(path))
                {
                    // The verbatim string keeps its indentation spaces, which is still valid JSON.
                    string json = @"{
                                      ""profiles"": {},
                                      ""settings"": {},
                                      ""version"": 1
                                    }";

                    File.WriteAllText(path, json);
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "📄 Se ha creado launcher_profiles.json por primera vez.");
                }
                else
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "✅ launcher_profiles.json ya existe.");
                }
            }
            catch (Exception ex)
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = $"❌ Error al crear launcher_profiles.json: {ex.Message}");
            }
        }

        #endregion

        //Este metodo permite lanzar el juego cuando estoy buscando el launcher se inicie como si iniciase desde el inicio del .exe quiero decir que no se inicia el launcher desde el juego si no el juego desde el launcher como debe ser, ya que se podria cambiar la ruta del minecraft en concreto el runDir y con esto los mods, resourcepacks, etc en estos directorios no realiza nada, no se comprueba nada, solo se ejeuta el juego por lo tanto seria una vuelta de tuerca al launcher en este caso veo que es necesario para comprobar nuestros mods, resourcepacks para evitar hacer trampas.
        public Process EsperarProcesoJava(int timeoutMs = 10000)
        {
            // Blocks the calling thread while polling for a running java process whose main window
            // title contains "Minecraft", ignoring case. It returns the first match, or null after
            // timeoutMs. A process that has no window yet has an empty title and is not matched.
            DateTime inicio = DateTime.Now;
            while ((DateTime.Now - inicio).TotalMilliseconds < timeoutMs)
            {
                // Processes by name "java" only; a game started through javaw or another
                // executable name is not found.
                var procesos = Process.GetProcessesByName("java");
                foreach (var p in procesos)
                {
                    try
                    {
                        // Reading HasExited or MainWindowTitle can throw for processes that exit
                        // mid-check or cannot be accessed; the empty catch skips them.
                        if (!p.HasExited && p.MainWindowTitle.Contains("Minecraft", StringComparison.OrdinalIgnoreCase))
                        {
                            return p;
                        }
                    }
                    catch
                    {
                        // Ignorar procesos que no se pueden acceder
                    }
                }
                // With the default 10 s timeout this gives about 20 polls.
                Thread.Sleep(500);
            }
            return null;
        }

        /// <summary>
        /// Scans each .zip directly in resourcepacks and returns true with the file name of the
        /// first pack that trips any test: a keyword in its path, keywords in a root pack.mcmeta,
        /// an entry under certain texture folders, or an ore or stone texture that is mostly
        /// transparent. Folder packs are not inspected. On any error it shows a dialog through
        /// TryEnqueue, so it can be called from the watcher's pool thread, and it returns false.
        /// </summary>
        private bool DetectarXrayPack(out string nombrePackSospechoso)
        {
            nombrePackSospechoso = null;

            try
            {
                string rutaResourcepacks = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    ".minecraft", "resourcepacks");

                if (!Directory.Exists(rutaResourcepacks))
                    return false;

                var archivosPack = Directory.GetFiles(rutaResourcepacks, "*.zip");
                foreach (var archivo in archivosPack)
                {
                    // The keyword test runs on the whole lowercased path, not just the file name,
                    // so it ignores case.
                    string nombre = archivo.ToLowerInvariant();

                    // 1. Nombre del archivo .zip
                    if (nombre.Contains("xray") || nombre.Contains("wallhack"))
                    {
                        nombrePackSospechoso = Path.GetFileName(archivo);
                        return true;
                    }

                    // 2. Abrir el .zip y comprobar si contiene elementos típicos de Xray
                    using (ZipArchive zip = ZipFile.OpenRead(archivo))
                    {
                        foreach (var entry in zip.Entries)
                        {
                            string nombreEntrada = entry.FullName.ToLowerInvariant();

                            // Pistas en pack.mcmeta
                            if (nombreEntrada == "pack.mcmeta")
                            {
                                using (StreamReader reader = new StreamReader(entry.Open()))
                                {
                                    string contenido = reader.ReadToEnd().ToLowerInvariant();
                                    if (contenido.Contains("xray") || contenido.Contains("x-ray") || contenido.Contains("see through") || contenido.Contains("orefinder"))
                                    {
                                        nombrePackSospechoso = Path.GetFileName(archivo);
                                        return true;
                                    }
                                }
                            }

                            // Textura sospechosa
                            if (nombreEntrada.StartsWith("assets/minecraft/optifine/colormap/") ||
                                nombreEntrada.StartsWith("assets/minecraft/optifine/lightmap/") ||
                                nombreEntrada.StartsWith("assets/minecraft/textures/misc/"))
                            {
                                nombrePackSospechoso = Path.GetFileName(archivo);
                                return true;
                            }

                            // Si hay textura que contiene bloques minables, analizamos si es muy transparente
                            if (nombreEntrada.Contains("textures/block") &&
                                (nombreEntrada.Contains("stone.png") || nombreEntrada.Contains("diamond_ore.png") ||
                                 nombreEntrada.Contains("deepslate_diamond_ore.png") || nombreEntrada.Contains("iron_ore.png") ||
                                 nombreEntrada.Contains("gold_ore.png")))
                            {
                                try
                                {
                                    // Entries that System.Drawing cannot decode throw, and the
                                    // empty catch below skips them without flagging the pack.
                                    using (var stream = entry.Open())
                                    using (var bmp = new Bitmap(stream))
                                    {
                                        if (EsDemasiadoTransparente(bmp))
                                        {
                                            nombrePackSospechoso = Path.GetFileName(archivo);
                                            return true;
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The dialog is queued and not awaited, so the method returns false at once.
                _dispatcher.TryEnqueue(async () =>
                {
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
        /// Runs on a pool thread while the game runs. It records the pack names present at start,
        /// then every 10 s looks for new .zip names. A new name triggers a full DetectarXrayPack
        /// scan of all packs, and a hit kills the game, shows a dialog, deletes the flagged file
        /// and ends the loop. Packs already in the baseline are not scanned again unless some new
        /// name appears.
        /// </summary>
        private void MonitorearPacksMientrasSeJuega(Process procesoMinecraft)
        {
            string rutaResourcepacks = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ".minecraft", "resourcepacks");

            // The baseline holds the packs present at launch, which already went through the
            // pre-launch check. Example: {a.zip} at start; adding b.zip makes the next pass scan
            // every pack.
            HashSet<string> packsDetectados = Directory.Exists(rutaResourcepacks)
                ? new HashSet<string>(Directory.GetFiles(rutaResourcepacks, "*.zip").Select(Path.GetFileName))
                : new HashSet<string>();

            while (true)
            {
                // Exit is noticed at the next pass, so the loop can outlive the game by up to 10
                // s.
                if (procesoMinecraft == null || procesoMinecraft.HasExited)
                    break;

                try
                {
                    if (!Directory.Exists(rutaResourcepacks))
                    {
                        Thread.Sleep(10000);
                        continue;
                    }

                    var packsActuales = Directory.GetFiles(rutaResourcepacks, "*.zip");
                    foreach (var packPath in packsActuales)
                    {
                        string nombre = Path.GetFileName(packPath);

                        if (!packsDetectados.Contains(nombre))
                        {
                            // A name is recorded before scanning, so a pack that passes once is
                            // not scanned again because of its own name.
                            packsDetectados.Add(nombre);

                            if (DetectarXrayPack(out string nombreSospechoso))
                            {
                                // Kill throws if the process already exited; the empty catch
                                // ignores that.
                                try { procesoMinecraft.Kill(); } catch { }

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

                                // The file deleted is the one the scan flagged, which may be a
                                // different pack from the new name that triggered it.
                                try { File.Delete(Path.Combine(rutaResourcepacks, nombreSospechoso)); } catch { }
                                return;
                            }
                        }
                    }
                }
                catch { }

                Thread.Sleep(10000);
            }
        }

        /// <summary>
        /// Counts pixels with alpha below 50 on the 0 to 255 scale and flags the image when more
        /// than 80% of them are that transparent. Example: a 16×16 texture has 256 pixels; 205
        /// transparent gives 0.8008 and true, while 204 gives 0.7969 and false.
        /// </summary>
        private bool EsDemasiadoTransparente(Bitmap bmp)
        {
            int totalPixeles = 0;
            int pixelesTransparentes = 0;

            for (int x = 0; x < bmp.Width; x++)
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    Color pixel = bmp.GetPixel(x, y);
                    totalPixeles++;
                    if (pixel.A < 50)
                        pixelesTransparentes++;
                }
            }

            // Both counts are integers, so the cast to double is what keeps this from truncating
            // to 0.
            double porcentajeTransparente = (double)pixelesTransparentes / totalPixeles;
            return porcentajeTransparente > 0.8;
        }
        /// <summary>
        /// Polls every 100 ms, up to 300 times (about 30 s), for CustomSkinLoader.json to appear
        /// after launch. It then rewrites that file's LocalSkin entry and copies the bundled
        /// default skin to LocalSkin/skins/&lt;gamertag&gt;.png, overwriting any earlier copy. The
        /// patch has to follow the file's appearance, because ForzarRutaLocalSkinEnCustomSkinLoader
        /// does nothing when the file is absent.
        /// </summary>
        private async Task EsperarYEstablecerSkinAsync()
        {
            string carpetaCSL = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "CustomSkinLoader");
            string pathJson = Path.Combine(carpetaCSL, "CustomSkinLoader.json");

            // 1️⃣ Esperar a que aparezca el fichero (máx. 30s)
            int intentos = 0;
            while (!File.Exists(pathJson) && intentos < 300)
            {
                await Task.Delay(100);
                intentos++;
            }

            if (!File.Exists(pathJson))
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "❌ No se detectó CustomSkinLoader.json tras iniciar el juego.");
                return;
            }

            // 2️⃣ Modificar el JSON DESPUÉS de detectarlo
            ForzarRutaLocalSkinEnCustomSkinLoader();

            // 3️⃣ Copiar la skin por si acaso
            try
            {
                string gamerTag = Session.Usuario.Gamertag;
                string skinOrigen = Path.Combine(AppContext.BaseDirectory, "Resources", ".minecraft", "Skins", "default.png");
                // The file name matches the {USERNAME} pattern written into the config, and the
                // offline session uses the same gamertag, so the loader can find it.
                string destino = Path.Combine(carpetaCSL, "LocalSkin", "skins", gamerTag + ".png");

                Directory.CreateDirectory(Path.GetDirectoryName(destino));
                File.Copy(skinOrigen, destino, true);
            }
            catch (Exception ex)
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = $"❌ Error al copiar la skin: {ex.Message}");
            }
        }
        /// <summary>
        /// Streams the mods archive for the given NeoForge version into a temp file with percentage
        /// progress. It then deletes and recreates the mods folder, extracts the archive into it
        /// and removes the temp file with retries. Any failure shows the error and a dialog and is
        /// rethrown to InstalarMinecraft; the bar is collapsed in finally either way.
        /// </summary>
        private async Task DescargarYInstalarModsAsync(string versionNeoForge, ProgressBar barraProgreso)
        {
            try
            {
                string url = $"https://launcher-host.example/files/neoforge-{versionNeoForge}_mods.zip";
                string carpetaMinecraft = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");
                string carpetaMods = Path.Combine(carpetaMinecraft, "mods");
                // The temp file is named after the version, so installing the same version again
                // overwrites it.
                string zipTemp = Path.Combine(Path.GetTempPath(), versionNeoForge + "_mods.zip");

                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    _labelInfo.Text = $"⬇️ Descargando mods para NeoForge {versionNeoForge}...";
                    barraProgreso.Visibility = Visibility.Visible;
                    barraProgreso.IsIndeterminate = false;
                    barraProgreso.Value = 0;
                });

                using (HttpClient http = new HttpClient())
                {
                    using (var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // A non-success HTTP status throws here and goes to the catch before any
                        // file changes in mods.
                        response.EnsureSuccessStatusCode();

                        // Without a Content-Length header the total is -1; no percentage is shown
                        // and the bar stays at 0 until extraction.
                        var totalBytes = response.Content.Headers.ContentLength ?? -1L;
                        var canReportProgress = totalBytes != -1;

                        using (var stream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = new FileStream(zipTemp, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            var buffer = new byte[8192];
                            long totalRead = 0;
                            int read;

                            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, read);
                                totalRead += read;

                                if (canReportProgress)
                                {
                                    // Example: 3,145,728 of 12,582,912 bytes gives 25.0, shown as
                                    // "(25.0%)". Each 8 KB chunk waits for its UI update before
                                    // reading the next one.
                                    double progresoReal = (double)totalRead / totalBytes * 100;
                                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                                    {
                                        barraProgreso.Value = progresoReal;
                                        _labelInfo.Text = $"⬇️ Descargando mods... ({progresoReal:F1}%)";
                                    });
                                }
                            }

                            await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                            {
                                _labelInfo.Text = "📦 Instalando mods...";
                                barraProgreso.IsIndeterminate = true;
                            });

                            // Limpiar carpeta de mods (opcional)
                            if (Directory.Exists(carpetaMods))
                                Directory.Delete(carpetaMods, true);
                            Directory.CreateDirectory(carpetaMods);              
                            
                            // The archive must be flushed and its exclusive write handle released
                            // before ZipFile reads it back from disk.
                            await fileStream.FlushAsync();
                            fileStream.Close();
                            fileStream.Dispose();

                            // Descomprimir el zip en la carpeta mods
                            ZipFile.ExtractToDirectory(zipTemp, carpetaMods, overwriteFiles: true);

                            GC.Collect();
                            GC.WaitForPendingFinalizers();

                            // ⌛ Espera activa a que el archivo zip se libere
                            int intentos = 0;
                            // Up to 5 attempts, 500 ms apart (about 2.5 s at most); only
                            // IOException is retried, and other errors go to the outer catch.
                            while (File.Exists(zipTemp) && intentos < 5)
                            {
                                try
                                {
                                    File.Delete(zipTemp);
                                    break;
                                }
                                catch (IOException)
                                {
                                    await Task.Delay(500); // espera medio segundo y reintenta
                                    intentos++;
                                }
                            }

                            // File.Delete does nothing when the file is already gone. If the file
                            // is still locked, the IOException reaches the catch below and the
                            // install is reported as failed even though the mods were extracted.
                            File.Delete(zipTemp); // borra el zip temporal

                            await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                            {
                                barraProgreso.IsIndeterminate = false;
                                barraProgreso.Value = 100;
                                _labelInfo.Text = $"✅ Mods instalados correctamente ({versionNeoForge}).";
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The async lambda runs as an async void Action, so the enqueue completes at its
                // first await and the rethrow below does not wait for the dialog to close.
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, new Action(async () =>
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
                }));
                // Rethrowing makes InstalarMinecraft skip its completion message and show its own
                // error.
                throw;
            }
            finally
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                {
                    barraProgreso.Visibility = Visibility.Collapsed;
                    barraProgreso.IsIndeterminate = false;
                });
            }
        }     
        /// <summary>
        /// Deletes only the .jar files directly in mods. The first file that cannot be deleted ends
        /// the loop. Errors are shown in the label and a dialog but are not rethrown, so the
        /// install continues.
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

                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "🧹 Carpeta de mods limpiada correctamente.");
                }
                else
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => _labelInfo.Text = "📁 No se encontró carpeta de mods. Se creará durante la instalación.");
                }
            }
            catch (Exception ex)
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, new Action(async () =>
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
                }));
            }
        }

        /// <summary>
        /// Builds a resource pack in a temp folder that uses the player's skin from
        /// .minecraft/skins as both default entity skins, writes pack.mcmeta, and zips it into
        /// resourcepacks under a fixed name, replacing the previous zip. Its entries sit under
        /// textures/entity and at the root, outside the paths DetectarXrayPack flags. All messages
        /// go to the info argument rather than the field.
        /// </summary>
        public async Task CrearResourcePackConSkin(TextBlock info, Image skinImage)
        {
            try
            {
                string gamerTag = Session.Usuario.Gamertag;
                string skinOrigen = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    ".minecraft", "skins", $"{gamerTag}.png");

                // Requires skins/<gamertag>.png to exist already; EstablecerSkinPorDefecto copies
                // it there before calling this.
                if (!File.Exists(skinOrigen))
                {

                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                    info.Text = $"❌ No se encontró la skin '{gamerTag}.png' en Minecraft\\skins");
                    return;
                }

                // The GUID keeps separate runs from sharing a temp folder.
                string carpetaTemp = Path.Combine(Path.GetTempPath(), $"DalletroSkinPack_{Guid.NewGuid()}");
                string rutaTextures = Path.Combine(carpetaTemp, "assets", "minecraft", "textures", "entity");
                Directory.CreateDirectory(rutaTextures);

                // The same image is written under both default skin names, so either default model
                // shows it.
                File.Copy(skinOrigen, Path.Combine(rutaTextures, "steve.png"), true);
                File.Copy(skinOrigen, Path.Combine(rutaTextures, "alex.png"), true);

                // Usar la imagen cargada en el Image de la UI para pack.png
                string rutaPackPng = Path.Combine(carpetaTemp, "pack.png");
                var bmpImage = skinImage.Source as Microsoft.UI.Xaml.Media.Imaging.BitmapImage;
                // pack.png is written only when the preview holds a BitmapImage with a UriSource.
                // One loaded from a stream, as in EstablecerSkinPorDefecto, has none, so that path
                // produces a pack without pack.png.
                if (bmpImage != null && bmpImage.UriSource != null)
                {
                    // Si el Source es BitmapImage, se descarga por su URI
                    using (var client = new HttpClient())
                    {
                        var bytes = await client.GetByteArrayAsync(bmpImage.UriSource);
                        await File.WriteAllBytesAsync(rutaPackPng, bytes);
                    }
                }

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
                // ZipFile.CreateFromDirectory throws if the target exists, so the old pack is
                // removed first.
                if (File.Exists(zipDestino)) File.Delete(zipDestino);

                ZipFile.CreateFromDirectory(carpetaTemp, zipDestino);
                // The temp folder is removed only on success; an exception earlier leaves it in
                // the temp directory.
                Directory.Delete(carpetaTemp, true);

                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                info.Text = "✅ Resource pack creado correctamente.");
            }
            catch (Exception ex)
            {

                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () =>
                info.Text = "❌ Error al crear el resource pack: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the bundled default skin in the preview, copies it to
        /// .minecraft/skins/&lt;gamertag&gt;.png, then builds the skin resource pack. The copy has
        /// to come before CrearResourcePackConSkin, which returns early when that file is missing.
        /// </summary>
        public async Task EstablecerSkinPorDefecto(Image preview, TextBlock info)
        {
            try
            {
                string gamerTag = Session.Usuario.Gamertag;
                string skinOrigen = Path.Combine(AppContext.BaseDirectory, "Resources", "Minecraft", "Skins", "default.png");

                // Verificar si el archivo de la skin existe
                if (!File.Exists(skinOrigen))
                {
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => info.Text = "❌ No se encontró la skin por defecto.");
                    return;
                }

                // ✅ Aplicar imagen directamente desde stream (más seguro que usar la ruta)
                using (var stream = new FileStream(skinOrigen, FileMode.Open, FileAccess.Read))
                {
                    var bitmap = new Microsoft.UI.Xaml.Media.Imaging.BitmapImage();
                    // The await stays inside the using block, so the file stream remains open
                    // until the bitmap has read it.
                    await bitmap.SetSourceAsync(stream.AsRandomAccessStream());

                    // ✅ Actualizar UI desde el hilo principal
                    await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => preview.Source = bitmap);
                }

                // Copiar la skin a la carpeta skins de Minecraft con el nombre del jugador
                string skinDestino = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft", "skins", $"{gamerTag}.png");
                Directory.CreateDirectory(Path.GetDirectoryName(skinDestino));
                File.Copy(skinOrigen, skinDestino, overwrite: true);

                // ⬇️ Crear resource pack
                await CrearResourcePackConSkin(info, preview);
            }
            catch (Exception ex)
            {
                await DispatcherQueueExtensions.EnqueueAsync(_dispatcher, () => info.Text = $"❌ Error al establecer skin por defecto: {ex.Message}");
            }
        }

        /// <summary>
        /// Loads CustomSkinLoader.json and finds the first loadlist entry named "LocalSkin". It
        /// sets that entry's skin, cape and elytra paths to per-username files, turns PNG checking
        /// off and moves the entry to the front of the list, so it is tried before the others. The
        /// file is rewritten indented. When the file, the list or the entry is missing, nothing is
        /// written.
        /// </summary>
        private void ForzarRutaLocalSkinEnCustomSkinLoader()
        {
            try
            {
                string pathJson = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    ".minecraft", "CustomSkinLoader", "CustomSkinLoader.json");

                if (!File.Exists(pathJson)) return;

                string json = File.ReadAllText(pathJson);
                dynamic config = JsonConvert.DeserializeObject(json);

                // A missing loadlist gives null through the dynamic access, and the as-cast gives
                // null for a non-array, so both cases return without changes.
                JArray loadlist = config.loadlist as JArray;
                if (loadlist == null) return;

                object localSkin = null;
                foreach (var entrada in loadlist)
                {
                    // An entry without a name casts to null and does not match.
                    if ((string)entrada["name"] == "LocalSkin")
                    {
                        // Forzamos los valores que nos interesan
                        entrada["skin"] = "LocalSkin/skins/{USERNAME}.png";
                        entrada["model"] = "auto";
                        entrada["checkPNG"] = false;
                        entrada["cape"] = "LocalSkin/capes/{USERNAME}.png";
                        entrada["elytra"] = "LocalSkin/elytras/{USERNAME}.png";
                        localSkin = entrada;
                        break;
                    }
                }

                if (localSkin == null) return;

                // Removing first detaches the token; inserting a token that still has a parent
                // would add a copy and leave the original at its old index.
                loadlist.Remove((JToken)localSkin);
                loadlist.Insert(0, (JToken)localSkin);

                string nuevoJson = JsonConvert.SerializeObject(config, Formatting.Indented);
                File.WriteAllText(pathJson, nuevoJson);
            }
            catch (Exception ex)
            {
                // Queued rather than shown directly because this runs from
                // EsperarYEstablecerSkinAsync after awaits, not necessarily on the UI thread.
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
    }
}
