/*
 * Runs the actions of the launcher's settings page. It uploads an existing .torrent file, with an
 * optional local cover image, to an upload API as Base64, and it builds new .torrent files from
 * magnet links into a chosen folder or a default one. It also rescales images to 200x300 JPEG
 * covers in the temp folder. The user profile loads in two stages, first from the stored session
 * and then from the API by email; the remembered avatar is later sent again when saving without a
 * new one. Dock, startup and cache handlers write to the shared SettingsManager.Settings object,
 * save it and ask the main window to refresh, while the smart monitor section moves panel manager
 * events onto the UI thread and writes a manifest and avatar files before sending the personal
 * theme.
 */
using System;
using System.IO;
using System.Net.Http.Json;
using Microsoft.UI;
using LandaBex.Helpers.MainWindow;
using System.Threading.Tasks; // Para manejar tareas asíncronas
using Microsoft.UI.Xaml.Controls;
using LandaBex.Views;
using Windows.Storage.Pickers;
using WinIU3_Dalletro_Launcher.Services;
using WinIU3_Dalletro_Launcher.Services.Info;

using Microsoft.UI.Xaml.Media.Imaging;
using LandaBex.Models;
using Microsoft.UI.Xaml;
using LandaBex.Services.Api;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Core;
using InutilDock;
using Windows.Graphics.Imaging;
using WinRT.Interop;
using WinIU3_Dalletro_Launcher.Helpers.Cache;
using WinIU3_Dalletro_Launcher.Services.Api;
using LandaBex.Helpers;
using WinIU3_Dalletro_Launcher.Helpers;
using WinIU3_Dalletro_Launcher.Helpers.Auth;
using Inutil_Launcher;
using LandaBex.Services;
using Windows.System;
using Microsoft.UI.Xaml.Media;
using System.Diagnostics;
using System.Drawing;
using Windows.Storage;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Dispatching;
using WinUIEx;
using LandaBex.Services.Input;
using LandaBex.Services.Emulator;
using LandaBex.Models.Devices;
namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : Page
    {
        /// <summary>
        /// Reads the .torrent stored for item.Id, Base64-encodes it, attaches the cover only when
        /// ImageUrl names an existing local file, and uploads the payload. A null upload result
        /// counts as failure; any other result is shown as the ID. Exceptions inside the try end in
        /// MostrarError and are not rethrown to the caller.
        /// </summary>
        private async Task Compartir(TorrentDownload item)
        {
            try
            {
                // 1. Archivo .torrent real
                string torrentPath = TorrentPaths.GetTorrentFile(item.Id);

                // With no .torrent on disk the method stops here, so nothing is sent to the API.
                if (!File.Exists(torrentPath))
                {
                    await MostrarError("❌ No se encontró el archivo .torrent.");
                    return;
                }

                // The whole file is read into memory, and Base64 makes the text about a third
                // larger: 30,000 bytes become 40,000 characters.
                byte[] torrentBytes = await File.ReadAllBytesAsync(torrentPath);
                string torrentBase64 = Convert.ToBase64String(torrentBytes);

                // 2. Imagen opcional
                string imageBase64 = "";
                // Both image fields start as empty strings rather than null, so the payload always
                // carries them even when there is no cover.
                string imageName = "";

                // A web address in ImageUrl fails File.Exists, so the torrent is shared without an
                // image instead of failing.
                if (!string.IsNullOrWhiteSpace(item.ImageUrl) && File.Exists(item.ImageUrl))
                {
                    imageBase64 = Convert.ToBase64String(File.ReadAllBytes(item.ImageUrl));
                    // Only the file name is sent with the bytes, never the full local path.
                    imageName = Path.GetFileName(item.ImageUrl);
                }

                // 3. Crear payload
                var payload = new TorrentSharePayload
                {
                    Title = item.Title,
                    EncryptedTorrentBase64 = torrentBase64,
                    TorrentFileName = Path.GetFileName(torrentPath),
                    ImageBase64 = imageBase64,
                    ImageFileName = imageName,
                    Categoria = item.Category,
                    Compartir = true
                };

                // 4. Enviar a API
                var api = new ArchivosApiClient(new HttpClient());
                var result = await api.SubirAsync(payload);

                // Any null result from SubirAsync is treated as a failed upload.
                if (result == null)
                {
                    await MostrarError("❌ Error al compartir el torrent en la API.");
                    return;
                }

                await MostrarOk($"✔ Torrent compartido correctamente. ID: {result}");
            }
            catch (Exception ex)
            {
                await MostrarError("❌ Error al compartir torrent: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns without any message when the magnet is blank or does not start with "magnet:?",
        /// or when the name is blank. Otherwise it cleans the name, queues the item in
        /// _torrentTasks and awaits generation.
        /// </summary>
        private async void BTN_CrearTorrent_Click(object sender, RoutedEventArgs e)
        {
            string magnet = TB_MagnetNuevo.Text?.Trim();
            string nombre = TB_NombreTorrent.Text?.Trim();

            // The prefix check is case-sensitive, so "MAGNET:?xt=..." is rejected.
            if (string.IsNullOrWhiteSpace(magnet) || !magnet.StartsWith("magnet:?"))
                return;

            if (string.IsNullOrWhiteSpace(nombre))
                return;

            // Each character Windows forbids in file names becomes '_'. For example, "Juego: Ed/2"
            // turns into "Juego_ Ed_2", which keeps the output path inside the chosen folder.
            foreach (char c in Path.GetInvalidFileNameChars())
                nombre = nombre.Replace(c, '_');

            string folder = GetTorrentOutputFolder();
            // CreateDirectory does nothing when the folder exists. The call matters for the
            // DownloadsRoot fallback, which may not exist yet.
            Directory.CreateDirectory(folder);

            string ruta = Path.Combine(folder, nombre + ".torrent");

            var item = new TorrentGenerationItem
            {
                MagnetLink = magnet,
                NombreArchivo = nombre + ".torrent",
                RutaSalida = ruta,
                Estado = TorrentGenerationStatus.Generando
            };

            // The item is added before the await, so the list shows it in the Generando state
            // while the metadata is being fetched.
            _torrentTasks.Add(item);

            await EjecutarGeneracionAsync(item);
        }

        /// <summary>
        /// Resets Estado and Error first, so the method can be run again on an item that failed
        /// before. Any exception becomes Fallido with its message stored on the item, so the method
        /// itself never throws and the UI reads the outcome from the item.
        /// </summary>
        private async Task EjecutarGeneracionAsync(TorrentGenerationItem item)
        {
            item.Estado = TorrentGenerationStatus.Generando;
            item.Error = "";

            try
            {
                // The using declaration disposes the converter when the method leaves, after
                // either success or failure.
                using var converter = new MagnetToTorrentConverter();

                // metadataTimeout bounds how long the converter may spend getting the torrent
                // metadata for the magnet before the .torrent is written to RutaSalida.
                await converter.ConvertAsync(
                    magnetLink: item.MagnetLink,
                    outputTorrentPath: item.RutaSalida,
                    timeout: TimeSpan.FromSeconds(60)
                );

                item.Estado = TorrentGenerationStatus.Completado;
            }
            catch (Exception ex)
            {
                item.Estado = TorrentGenerationStatus.Fallido;
                item.Error = ex.Message;
            }
        }
        /// <summary>
        /// Downloads url, draws it onto a 200x300 canvas and saves it as a JPEG with a new name in
        /// the temp folder, then returns that path. Because it waits on .Result, a download failure
        /// reaches the caller wrapped in an AggregateException.
        /// </summary>
        public static string DescargarImagenTemporal(string url)
        {
            string tempFolder = Path.GetTempPath();
            // The "N" format gives 32 hex digits without hyphens, so each call writes a new file
            // instead of replacing an earlier cover.
            string fileName = "cover_" + Guid.NewGuid().ToString("N") + ".jpg";
            string output = Path.Combine(tempFolder, fileName);

            using (HttpClient http = new HttpClient())
            {
                byte[] data = http.GetByteArrayAsync(url).Result;

                using (MemoryStream ms = new MemoryStream(data))
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                using (Bitmap cover = new Bitmap(200, 300))
                using (Graphics g = Graphics.FromImage(cover))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    // The image is drawn into the full 200x300 rectangle with no aspect fit, so a
                    // 400x400 source is squeezed to half its width but only three quarters of its
                    // height.
                    g.DrawImage(img, 0, 0, 200, 300);

                    cover.Save(output, ImageFormat.Jpeg);
                }
            }

            return output;
        }
        /// <summary>
        /// Does the same temp-file output as the download variant, but from a local file and with
        /// the aspect-preserving crop. It throws ArgumentException for a blank path and
        /// FileNotFoundException for a missing file.
        /// </summary>
        public static string CrearPortada200x300DesdeArchivo(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("Ruta vacía", nameof(filePath));

            if (!File.Exists(filePath))
                throw new FileNotFoundException("No existe la imagen", filePath);

            string tempFolder = Path.GetTempPath();
            string fileName = "cover_" + Guid.NewGuid().ToString("N") + ".jpg";
            string output = Path.Combine(tempFolder, fileName);

            // Image.FromFile keeps the source file locked until disposal; the using blocks release
            // it right after the JPEG is saved.
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(filePath))
            using (Bitmap cover = CrearPortada200x300(img))
            {
                cover.Save(output, ImageFormat.Jpeg);
            }

            return output;
        }
        /// <summary>
        /// Scales by the larger of the two ratios so the image covers the whole 200x300 canvas,
        /// centres it, and lets the canvas edges crop the overflow. For example, a 400x400 source
        /// gives ar=0.5 and ar2=0.75, so scale is 0.75 and the image becomes 300x300 at x=-50, y=0,
        /// cutting 50 px from each side. The caller owns and must dispose the returned bitmap.
        /// </summary>
        private static Bitmap CrearPortada200x300(System.Drawing.Image img)
        {
            Bitmap bmp = new Bitmap(200, 300);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // The black fill shows only where the (int) truncation leaves w or h a pixel short
                // of the canvas, as in 3 * 66.67 giving 199.
                g.Clear(Color.Black);

                float ar = 200f / img.Width;
                float ar2 = 300f / img.Height;
                float scale = Math.Max(ar, ar2);

                int w = (int)(img.Width * scale);
                int h = (int)(img.Height * scale);

                // On the axis that overflows, the offset is negative, which centres the crop; the
                // integer division drops the odd pixel, so (200 - 301) / 2 is -50.
                int x = (200 - w) / 2;
                int y = (300 - h) / 2;

                g.DrawImage(img, x, y, w, h);
            }

            return bmp;
        }
        /// <summary>
        /// The typed folder is used only when it already exists. A mistyped or missing folder
        /// silently falls back to TorrentPaths.DownloadsRoot.
        /// </summary>
        private string GetTorrentOutputFolder()
        {
            string folder = TB_TorrentCreateFolder.Text?.Trim();
            if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                return folder;

            return TorrentPaths.DownloadsRoot;
        }
        /// <summary>
        /// Delegates to CargarPerfilUsuarioAsync, so a load after login follows exactly the same
        /// path as any other load.
        /// </summary>
        public async Task CargarPerfilUsuarioDesdeLogin()
        {
            await CargarPerfilUsuarioAsync();
        }
        /// <summary>
        /// Fills the text boxes and avatar from the local session first, then overwrites them with
        /// the API record found by the session email. It stores the API values in the _original
        /// fields and sets Session.EsAdmin. Any exception is only written to Debug, and whatever
        /// was filled before it stays on screen.
        /// </summary>
        public async Task CargarPerfilUsuarioAsync()
        {
            try
            {
                // 1️⃣ Cargar localmente
                var session = LoginSessionManager.CargarSesion();
                // With no stored session nothing is filled, and the email check further down
                // returns early.
                if (session != null)
                {
                    TB_Nombre.Text = session.Nombre;
                    TB_Email.Text = session.Email;
                    TB_Gamertag.Text = session.Gamertag;

                    // 🔥 Avatar local inicial
                    if (!string.IsNullOrWhiteSpace(session.ImagenBase64))
                    {
                        // Invalid Base64 throws FormatException into the catch, which shows the
                        // default avatar. _originalAvatarBase64 is assigned only after decoding
                        // and SetSource return, so a string that fails there is never remembered.
                        try
                        {
                            byte[] bytes = Convert.FromBase64String(session.ImagenBase64);
                            using (MemoryStream ms = new MemoryStream(bytes))
                            {
                                var bmp = new BitmapImage();
                                bmp.SetSource(ms.AsRandomAccessStream());
                                _originalAvatarBase64 = session.ImagenBase64;
                                IMG_UserAvatar.Source = bmp;
                            }
                        }
                        catch
                        {
                            IMG_UserAvatar.Source = new BitmapImage(new Uri("ms-appx:///Assets/default_avatar.png"));
                        }
                    }
                }

                // Si no hay email → nada más que cargar
                if (session == null || string.IsNullOrWhiteSpace(session.Email))
                    return;

                // 2️⃣ Obtener desde API REAL por email
                var api = new UsuarioApiClient(new HttpClient());
                // Runs only when the session has a non-blank email; the API is asked for the user
                // by that address.
                var usuario = await api.ObtenerUsuarioPorEmailAsync(session.Email);

                // When the API returns no user, the values loaded from the session stay on screen
                // and Session.EsAdmin is left untouched.
                if (usuario == null)
                    return;

                // 🔥 Rellenar campos
                TB_Nombre.Text = usuario.Nombre ?? TB_Nombre.Text;
                // For name, email and gamertag, a null API field keeps the session value already
                // in the box.
                TB_Email.Text = usuario.Email ?? TB_Email.Text;
                TB_Gamertag.Text = usuario.GamerTag ?? TB_Gamertag.Text;
                // These four fields exist only in the API record, so a null value blanks the box
                // instead of keeping old text.
                TB_Telefono.Text = usuario.Telefono ?? "";
                TB_Provincia.Text = usuario.ComunidadAutonoma ?? "";
                TB_Pais.Text = usuario.Pais ?? "";
                TB_Ciudad.Text = usuario.Ciudad ?? "";

                // The _original fields keep the raw API values, nulls included, while the text
                // boxes may show session or empty values instead.
                _originalNombre = usuario.Nombre;
                _originalEmail = usuario.Email;
                _originalGamertag = usuario.GamerTag;
                _originalTelefono = usuario.Telefono;
                _originalCiudad = usuario.Ciudad;
                _originalProvincia = usuario.ComunidadAutonoma;
                _originalPais = usuario.Pais;

                // EsAdmin is true only when Rol equals "admin" in any casing. A null or different
                // role gives false.
                Session.EsAdmin = string.Equals(
                    usuario.Rol,
                    "admin",
                    StringComparison.OrdinalIgnoreCase
                );


                // 🔥 Avatar REAL desde API
                if (!string.IsNullOrWhiteSpace(usuario.ImagenBase64))
                {
                    // The avatar priority is the API image, then the session image, then the
                    // default asset. The API image is never stored in _originalAvatarBase64, so a
                    // later save without a new avatar sends the session value.
                    try
                    {
                        byte[] bytes = Convert.FromBase64String(usuario.ImagenBase64);
                        using (MemoryStream ms = new MemoryStream(bytes))
                        {
                            var bmp = new BitmapImage();
                            bmp.SetSource(ms.AsRandomAccessStream());
                            IMG_UserAvatar.Source = bmp;
                        }
                    }
                    catch
                    {
                        IMG_UserAvatar.Source = new BitmapImage(new Uri("ms-appx:///Assets/default_avatar.png"));
                    }
                }

                // Avatar recién cambiado en la sesión
                else if (!string.IsNullOrWhiteSpace(session.ImagenBase64))
                {
                    try
                    {
                        byte[] bytes = Convert.FromBase64String(session.ImagenBase64);
                        using (MemoryStream ms = new MemoryStream(bytes))
                        {
                            var bmp = new BitmapImage();
                            bmp.SetSource(ms.AsRandomAccessStream());
                            IMG_UserAvatar.Source = bmp;
                        }
                    }
                    catch
                    {
                        IMG_UserAvatar.Source = new BitmapImage(new Uri("ms-appx:///Assets/default_avatar.png"));
                    }
                }
                else
                {
                    // Runs when neither the API nor the session has an image, replacing the
                    // session avatar that may have been shown earlier.
                    IMG_UserAvatar.Source = new BitmapImage(new Uri("ms-appx:///Assets/default_avatar.png"));
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("❌ Error cargando perfil: " + ex.Message);

            }
        }
        /// <summary>
        /// Sends the trimmed text box values and the machine name to the API. The avatar is the
        /// newly picked _avatarBase64 if there is one, otherwise the session original, which may be
        /// null. The gamertag is not part of the DTO. A false result or an exception is only logged
        /// to Debug, with no message in the UI.
        /// </summary>
        private async Task GuardarPerfilUsuarioAsync()
        {
            try
            {
                var api = new UsuarioApiClient(new HttpClient());

                var dto = new LandaBex.Domain.Users.UsuarioUpdateDto
                {
                    nombre = TB_Nombre.Text.Trim(),
                    telefono = TB_Telefono.Text.Trim(),
                    ciudad = TB_Ciudad.Text.Trim(),
                    email = TB_Email.Text.Trim(),
                    MachineName = Environment.MachineName,
                    avatarPersonalizado = _avatarBase64 ?? _originalAvatarBase64
                };
                dto.comunidadAutonoma = TB_Provincia.Text.Trim();
                dto.pais = TB_Pais.Text.Trim();

                bool ok = await api.ActualizarDatosUsuarioAsync(dto);

                if (ok)
                {
                    // Other parts of the app are told about the avatar only when a new one was
                    // picked this session, but the name is always announced after a successful
                    // update.
                    if (!string.IsNullOrWhiteSpace(_avatarBase64))
                        Session.NotificarAvatarCambiado(_avatarBase64);


                    Session.NotificarNombreCambiado(dto.nombre);

                    Debug.WriteLine("✔ Perfil actualizado correctamente");
                }
                else
                {
                    Debug.WriteLine("❌ Error al actualizar usuario");
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("❌ Error guardando perfil: " + ex.Message);
            }
        }

        // =======================================================
        //  CONFIGURACIÓN DOCK
        // =======================================================
        private void OnDockSettingChanged(object sender, object e)
        {
            // Ignorar las primeras cargas automáticas al abrir el panel
            if (!_dockPanelIsLoaded)
                return;

            SL_DockFondoHeight.IsEnabled = CB_DockAutoSizeFondo.IsChecked != true;

            // Copies the controls into the settings before the dock refresh is requested. When
            // MainWindow.Instance is null, the settings are still read but no dock redraw happens.
            ReadSettingsFromUI();

            MainWindow.Instance?.ActualizarDockDesdeSettings();


        }
        private void TS_InutilDockCustom_Toggled(object sender, RoutedEventArgs e)
        {
            // Collapsed also removes the panel from layout, so the space it took closes up when
            // the toggle is off.
            Panel_CustomDockGames.Visibility =
                TS_InutilDockCustom.IsOn ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// The Tag of the selected ComboBoxItem picks the target. "iconos" sets the icon
        /// background, while "fondo" sets the dock background and turns transparency off in both
        /// the settings and the checkbox so they agree. With any other tag or no selection, the
        /// settings are saved unchanged and the dock still refreshes. Events before
        /// _dockPanelIsLoaded is set are ignored.
        /// </summary>
        private void OnDockColorChanged(ColorPicker sender, ColorChangedEventArgs args)
        {
            if (!_dockPanelIsLoaded) return;

            var tag = ((CB_ColorTarget.SelectedItem as ComboBoxItem)?.Tag)?.ToString();
            var s = SettingsManager.Settings;
            // The picked color is stored as a hex string, which is the form the settings keep for
            // both dock colors.
            string hex = LandaBex.Helpers.ColorHelper.ToHex(args.NewColor);

            if (tag == "iconos")
            {
                s.DockIconBackgroundHex = hex;
            }
            else if (tag == "fondo")
            {
                s.DockBackgroundHex = hex;
                s.DockBackgroundTransparent = false;
                CB_DockBackgroundTransparent.IsChecked = false;
            }

            SettingsManager.Save(s);


            MainWindow.Instance?.ActualizarDockDesdeSettings();


        }


        /// <summary>
        /// Updates the setting, applies the startup entry using the current run-as-admin flag, and
        /// only then saves. If applying throws, the toggle, setting and saved file all return to
        /// off and the exception text is shown.
        /// </summary>
        private void OnStartWindowsChanged(object sender, RoutedEventArgs e)
        {
            if (sender is not ToggleSwitch toggle)
                return;

            try
            {
                SettingsManager.Settings.StartWithWindows = toggle.IsOn;
                ApplyStartWithWindowsConfig(toggle.IsOn, SettingsManager.Settings.PerformanceRunAsAdministrator);
                SettingsManager.Save(SettingsManager.Settings);

                // The null check covers the case where the status text block has not been created
                // yet when the toggle fires.
                if (TB_PerformanceAdminStatus != null)
                    TB_PerformanceAdminStatus.Text = BuildRunAsAdminStatusText(SettingsManager.Settings.PerformanceRunAsAdministrator);
            }
            catch (Exception ex)
            {
                // Setting IsOn raises Toggled again, so the handler re-runs with false and
                // disables startup before this catch goes on to show ex.Message.
                toggle.IsOn = false;
                SettingsManager.Settings.StartWithWindows = false;
                SettingsManager.Save(SettingsManager.Settings);

                if (TB_PerformanceAdminStatus != null)
                    TB_PerformanceAdminStatus.Text = ex.Message;
            }
        }

        private void BTN_ClearCacheJuegos_Click(object sender, RoutedEventArgs e)
        {
            // The toast icon path is resolved against the executable's folder, not the process's
            // current working directory.
            CacheHelper.ClearCacheJuegos();
            string rutaIcono = Path.Combine(AppContext.BaseDirectory, "Assets", "Icons", "InutilInside.ico");
            LandaBex.Helpers.MainWindow.WindowsToastHelper.Enviar("Inutil Launcher", "✅ Caché de juegos eliminada", rutaIcono);
        }

        private void BTN_ClearCacheTorrents_Click(object sender, RoutedEventArgs e)
        {
            // This handler follows the same pattern as the game cache button, but for the torrent
            // info cache.
            CacheHelper.ClearCacheInfoTorrents();
            string rutaIcono = Path.Combine(AppContext.BaseDirectory, "Assets", "Icons", "InutilInside.ico");
            LandaBex.Helpers.MainWindow.WindowsToastHelper.Enviar("Inutil Launcher", "✅ Caché de torrents eliminada",rutaIcono);
        }

        private void BTN_ClearCacheIconos_Click(object sender, RoutedEventArgs e)
        {
            // This handler follows the same pattern for the icon cache.
            CacheHelper.ClearCacheIconos();
            string rutaIcono = Path.Combine(AppContext.BaseDirectory, "Assets", "Icons", "InutilInside.ico");
            LandaBex.Helpers.MainWindow.WindowsToastHelper.Enviar("Inutil Launcher", "✅ Caché de iconos eliminada", rutaIcono);
        }

        /// <summary>
        /// Binds the profile list and the mapping rows, then subscribes before Start so no device
        /// event raised at start is missed. Only then does it restore the chosen system and refresh
        /// the UI. Each call adds another pair of handlers, so it must run once per page instance.
        /// </summary>
        private void InicializarMandos()
        {
            CB_ControllerSystems.ItemsSource = EmulatorControlProfiles.GetProfiles();
            LV_ControllerMappings.ItemsSource = _controllerMappingRows;

            GameControllerService.Instance.DevicesChanged += GameControllerService_DevicesChanged;
            GameControllerService.Instance.InputChanged += GameControllerService_InputChanged;
            GameControllerService.Instance.Start();
            RestaurarSistemaMandos();
            RefrescarMandosUI();
        }

        /// <summary>
        /// Writes a per-user Windows compatibility layer value keyed by the full executable path,
        /// which makes Windows start that executable elevated. Disabling deletes the value, and a
        /// missing value is not an error. A null ProcessPath or any registry exception leaves
        /// everything as it was, with nothing reported.
        /// </summary>
        private static void ApplyRunAsAdminCompatibility(bool enabled)
        {
            try
            {
                string? exePath = Environment.ProcessPath;
                if (string.IsNullOrWhiteSpace(exePath))
                    return;

                using RegistryKey? key = Registry.CurrentUser.CreateSubKey(
                    @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers");

                if (enabled)
                    key?.SetValue(exePath, "~ RUNASADMIN", RegistryValueKind.String);
                else
                    key?.DeleteValue(exePath, throwOnMissingValue: false);
            }
            catch
            {
            }
        }

        private static string BuildRunAsAdminStatusText(bool enabled)
        {
            // When ProcessPath is null, the text names a generic launcher instead of a path.
            string target = Environment.ProcessPath ?? "launcher actual";
            string startupText = LandaBex.Helpers.StartWithWindowsHelper.GetStartupModeText();

            return enabled
                ? "Admin activo para: " + target + ". " + startupText
                : "El launcher se abrira con permisos normales. " + startupText;
        }

        private static void ApplyStartWithWindowsConfig(bool startWithWindows, bool runAsAdmin)
        {
            // The run-as-admin flag reaches the startup entry only when enabling; disabling
            // removes the entry whatever the flag is.
            if (startWithWindows)
                LandaBex.Helpers.StartWithWindowsHelper.Enable(runAsAdmin);
            else
                LandaBex.Helpers.StartWithWindowsHelper.Disable();
        }

#region PanelInutil
        /// <summary>
        /// Subscribes to the metrics and error events and sets the initial status, which also sets
        /// the two telemetry buttons. It then starts the theme preview load without awaiting, so
        /// that task's exceptions are not observed here.
        /// </summary>
        private void InicializarSmartMonitorPanel()
        {
            _panelManager.MetricsUpdated += PanelManager_MetricsUpdated;
            _panelManager.TelemetryError += PanelManager_TelemetryError;
            UpdateSmartMonitorStatus("DLL cargada. Telemetria parada.");
            _ = LoadAlnoniaThemePreviewAsync();
        }

        private void PanelManager_MetricsUpdated(object? sender, InutilPanel.SystemMetricsSnapshot metrics)
        {
            // TryEnqueue runs the text update on the page's UI thread, so the event may be raised
            // from any thread.
            DispatcherQueue.TryEnqueue(() =>
            {
                TB_PanelStatus.Text =
                    $"Actualizando: CPU {metrics.CpuTemperatureC} C / {metrics.CpuUsagePercent}% / {metrics.CpuClockMhz} MHz, " +
                    $"GPU {metrics.GpuTemperatureC} C / {metrics.GpuUsagePercent}% / {metrics.GpuClockMhz} MHz, " +
                    $"RAM {metrics.RamUsedMb} MB, Disco {metrics.DiskUsedGb}/{metrics.DiskTotalGb} GB.";
            });
        }

        private void PanelManager_TelemetryError(object? sender, Exception ex)
        {
            // Goes through UpdateSmartMonitorStatus so that, after an error, the buttons are set
            // again from IsTelemetryRunning.
            DispatcherQueue.TryEnqueue(() =>
                UpdateSmartMonitorStatus("Error Smart Monitor: " + ex.Message));
        }

        private void UpdateSmartMonitorStatus(string message)
        {
            TB_PanelStatus.Text = message;
            // Exactly one of Start and Stop is enabled, following IsTelemetryRunning at the moment
            // of the call.
            BTN_PanelStartTelemetry.IsEnabled = !_panelManager.IsTelemetryRunning;
            BTN_PanelStopTelemetry.IsEnabled = _panelManager.IsTelemetryRunning;
        }

        private async void BTN_PanelStartTelemetry_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends one sample per second. The status and buttons are set only after the start
                // completes, so they reflect the running state.
                await _panelManager.StartTelemetryAsync(TimeSpan.FromSeconds(1));
                UpdateSmartMonitorStatus("Telemetria iniciada. Enviando datos cada segundo.");
            }
            catch (Exception ex)
            {
                UpdateSmartMonitorStatus("No se pudo iniciar la telemetria: " + ex.Message);
            }
        }

        private async void BTN_PanelStopTelemetry_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await _panelManager.StopTelemetryAsync();
                UpdateSmartMonitorStatus("Telemetria parada.");
            }
            catch (Exception ex)
            {
                UpdateSmartMonitorStatus("No se pudo parar la telemetria: " + ex.Message);
            }
        }

        private async void BTN_PanelSendOnce_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends a single sample, whether or not the periodic telemetry is running.
                await _panelManager.SendTelemetryOnceAsync();
                UpdateSmartMonitorStatus("Muestra enviada correctamente.");
            }
            catch (Exception ex)
            {
                UpdateSmartMonitorStatus("No se pudo enviar la muestra: " + ex.Message);
            }
        }

        /// <summary>
        /// Disables the button for the whole run to block a second send, and the finally block
        /// re-enables it. The handler prepares the output folder and gamertag and writes the
        /// 100x100 avatar copies when a session image exists. It picks the avatar path, writes the
        /// JSON manifest, and then sends the theme while progress updates the bar and two status
        /// texts.
        /// </summary>
        private async void BTN_SendInutilTheme_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BTN_SendInutilTheme.IsEnabled = false;
                PB_PanelThemeProgress.Value = 0;
                string outputDir = GetPreparedAlnoniaThemeFolder();
                Directory.CreateDirectory(outputDir);

                string gamertag = FirstNotEmpty(TB_AlnoniaGamertag.Text, GetAlnoniaGamertag());
                string avatarBase64 = GetAlnoniaAvatarBase64();
                string customAvatarPath = GetPreparedAlnoniaCustomAvatarPath();
                string sessionAvatarPath = GetPreparedAlnoniaSessionAvatarPath();
                string manifestPath = Path.Combine(outputDir, "theme-personalizacion.json");

                if (!string.IsNullOrWhiteSpace(avatarBase64))
                {
                    SaveAvatar100x100(avatarBase64, sessionAvatarPath);
                    SaveAvatar100x100(avatarBase64, AlnoniaAvatarPath);
                }

                // Writes the name that is actually sent back to both boxes, so the preview matches
                // what reaches the panel.
                TB_AlnoniaGamertag.Text = gamertag;
                TB_AlnoniaGamertagPreview.Text = gamertag;

                string compiledThemePath = Path.Combine(outputDir, SmartMonitorCompiledThemeFileName);
                string selectedAvatarPath = FirstExistingPath(customAvatarPath, sessionAvatarPath, AlnoniaAvatarPath);

                // avatarSource reads "custom" whenever the custom avatar file exists, otherwise
                // "session". avatar100x100 is an empty string when the selected path does not
                // exist.
                var manifest = new
                {
                    theme = "theme_inutil",
                    sourceBase = "InutilPanel/Assets/theme_inutil_base.img.dat",
                    gamertag = gamertag,
                    avatarSource = File.Exists(customAvatarPath) ? "custom" : "session",
                    avatar100x100 = File.Exists(selectedAvatarPath) ? selectedAvatarPath : string.Empty,
                    compiledTheme = compiledThemePath,
                    preparedAt = DateTime.Now
                };

                // The manifest is written before sending, so it stays on disk even if the send
                // fails.
                await File.WriteAllTextAsync(
                    manifestPath,
                    System.Text.Json.JsonSerializer.Serialize(manifest, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));

                // A Progress<int> created on the UI thread runs its callback on that thread, so
                // the controls can be set directly in the lambda.
                var progress = new Progress<int>(value =>
                {
                    PB_PanelThemeProgress.Value = value;
                    TB_AlnoniaUiStatus.Text = $"Generando y enviando Inutil Theme: {value}%";
                    TB_PanelStatus.Text = $"Enviando Inutil Theme: {value}%";
                });

                UpdateSmartMonitorStatus("Generando img.dat y enviando Inutil Theme...");
                await _panelManager.PrepareAndSendInutilThemeAsync(
                    compiledThemePath,
                    selectedAvatarPath,
                    gamertag,
                    progress);

                // Sets the bar to 100 after the send returns, whatever value was last reported.
                PB_PanelThemeProgress.Value = 100;
                TB_AlnoniaUiStatus.Text = "Theme Inutil enviado. img.dat generado en " + compiledThemePath + ".";
                UpdateSmartMonitorStatus("Theme Inutil enviado correctamente.");
            }
            catch (Exception ex)
            {
                TB_AlnoniaUiStatus.Text = "No se pudo enviar Inutil Theme: " + ex.Message;
                UpdateSmartMonitorStatus("No se pudo enviar Inutil Theme: " + ex.Message);
            }
            finally
            {
                BTN_SendInutilTheme.IsEnabled = true;
            }
        }

        /// <summary>
        /// Deleting the prepared custom avatar makes later sends use a session or Alnonia avatar,
        /// with "session" written in the manifest. The preview changes only when the session Base64
        /// decodes to a non-null image.
        /// </summary>
        private async void BTN_AlnoniaUseSessionAvatar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string customAvatarPath = GetPreparedAlnoniaCustomAvatarPath();
                if (File.Exists(customAvatarPath))
                    File.Delete(customAvatarPath);

                var avatar = await LoadBitmapImageFromBase64Async(GetAlnoniaAvatarBase64());
                if (avatar != null)
                    IMG_AlnoniaAvatarPreview.Source = avatar;

                TB_AlnoniaUiStatus.Text = "Avatar del Panel Inutil restablecido al avatar de sesion.";
            }
            catch (Exception ex)
            {
                TB_AlnoniaUiStatus.Text = "No se pudo restablecer el avatar de sesion: " + ex.Message;
            }
        }

        /// <summary>
        /// Builds a 320x480 theme: a full-screen background image, and a 100x100 avatar at (180,30)
        /// only when its file exists. It adds the gamertag at (30,430) in Arial 18, opaque green
        /// 0x15D115 and left-aligned, then the performance bars.
        /// </summary>
        private static InutilPanel.SmartMonitorThemeDefinition BuildInutilSmartMonitorTheme(string gamertag, string avatarPath)
        {
            var theme = new InutilPanel.SmartMonitorThemeDefinition
            {
                Width = 320,
                Height = 480
            };

            theme.Widgets.Add(new InutilPanel.SmartMonitorImageWidget(0, 0, 320, 480, AlnoniaBackgroundPath));

            if (File.Exists(avatarPath))
                theme.Widgets.Add(new InutilPanel.SmartMonitorImageWidget(180, 30, 100, 100, avatarPath));

            theme.Widgets.Add(new InutilPanel.SmartMonitorStaticTextWidget(
                30,
                430,
                100,
                InutilThemeGamertagLength,
                gamertag,
                "Arial",
                18f,
                System.Drawing.Color.FromArgb(0xFF, 0x15, 0xD1, 0x15),
                InutilPanel.SmartMonitorHorizontalAlignment.Left));

            AddInutilPerformanceWidgets(theme);

            return theme;
        }

        /// <summary>
        /// Adds three red-on-black bars, each 176x16 starting at x=112. Each ends at x=288, leaving
        /// 32 px on the right of the 320-wide screen. The two rows at y 174 and 254 get their bars
        /// 28 px lower, at 202 and 282, and the CPU bar is placed directly at 342.
        /// </summary>
        private static void AddInutilPerformanceWidgets(InutilPanel.SmartMonitorThemeDefinition theme)
        {
            System.Drawing.Color progressColor = System.Drawing.Color.Red;
            System.Drawing.Color layerColor = System.Drawing.Color.Black;

            AddSensorRow(theme, 112, 174, InutilPanel.SmartMonitorSensor.GpuTemperature, progressColor, layerColor);
            AddSensorRow(theme, 112, 254, InutilPanel.SmartMonitorSensor.RamUsage, progressColor, layerColor);
            theme.Widgets.Add(new InutilPanel.SmartMonitorProgressBarWidget(
                112,
                342,
                176,
                16,
                InutilPanel.SmartMonitorSensor.CpuUsage,
                progressColor,
                layerColor,
                layerColor));
        }

        private static void AddSensorRow(
            InutilPanel.SmartMonitorThemeDefinition theme,
            int x,
            int y,
            InutilPanel.SmartMonitorSensor usageSensor,
            System.Drawing.Color progressColor,
            System.Drawing.Color backgroundColor)
        {
            // Adds only a progress bar, 28 px below the given y, and passes backgroundColor for
            // both of the last two color arguments.
            theme.Widgets.Add(new InutilPanel.SmartMonitorProgressBarWidget(
                x,
                y + 28,
                176,
                16,
                usageSensor,
                progressColor,
                backgroundColor,
                backgroundColor));
        }

        #endregion
    }
}
