/*
 * A user control for editing an entry's name, URL, icon path and section. Typing a URL waits for a
 * pause, normalizes the URL, derives a capitalized name from the host and fetches the host's
 * /favicon.ico. The icon is saved under LocalApplicationData\Inutil_Launcher\icons and shown as a
 * preview. Leaving the URL box repeats the fetch without the pause, and an icon can also be picked
 * from disk and copied into the same folder. The handlers share the Url, Nombre and IconPath
 * properties, the static HttpClient and the pending-pause token source.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using LandaBex.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;
using Microsoft.UI.Dispatching;


namespace LandaBex.Views.Popups
{
    public sealed partial class TvEdit : UserControl
    {
        /// <summary>
        /// Holds the pause for the latest keystroke. Each edit cancels the previous one, so only an
        /// edit followed by 500 ms without typing reaches the icon fetch.
        /// </summary>
        private CancellationTokenSource? _tokenSource;
        /// <summary>
        /// A single client shared by every instance and by both fetch overloads.
        /// </summary>
        private static readonly HttpClient http = new();

        public string Nombre { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        public string IconPath { get; set; } = string.Empty;
        public string Seccion { get; set; } = string.Empty;
        /// <summary>
        /// Observable so a bound combo box follows changes. CargarSecciones refills it, and
        /// SeccionCombo_TextSubmitted can add to it.
        /// </summary>
        public ObservableCollection<string> Secciones { get; } = new();

        public TvEdit()
        {
            InitializeComponent();
        }

        private async void Url_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Url)) return;

            // Cancel the earlier pause before replacing the source, so that handler exits at its
            // delay or its fetch instead of finishing later.
            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;

            LoadingSpinner.IsActive = true;
            LoadingSpinner.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
            IconPreview.Source = null; // limpiar icono mientras se busca

            try
            {
                // If a newer keystroke cancels the token, Task.Delay throws TaskCanceledException,
                // which the empty catch below absorbs.
                await Task.Delay(500, token);
                if (token.IsCancellationRequested) return;

                Url = NormalizarUrl(Url);
                if (!Uri.IsWellFormedUriString(Url, UriKind.Absolute)) return;

                // Generar nombre automáticamente
                var nuevoNombre = GenerarNombreDesdeUrl(Url);
                if (!string.IsNullOrWhiteSpace(nuevoNombre))
                {
                    Nombre = nuevoNombre;
                    // The text box update is queued on the dispatcher and looked up by name.
                    DispatcherQueue.TryEnqueue(() =>
                    {
                        if (FindName("NombreBox") is TextBox nombreBox)
                            nombreBox.Text = nuevoNombre;
                    });
                }
                // Obtener icono desde la URL
                await IntentarCargarIconoDesdeUrl(token);
            }
            catch (TaskCanceledException) { }
            finally
            {
                // A cancelled token means a newer keystroke now owns the spinner, so only the
                // handler that was not superseded hides it.
                if (!token.IsCancellationRequested)
                {
                    LoadingSpinner.IsActive = false;
                    LoadingSpinner.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Prefers the text box's current text over the Url property. The fetch gets no token, so
        /// later typing does not stop it.
        /// </summary>
        private async void Url_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            var urlNorm = NormalizarUrl(tb?.Text ?? Url);
            if (string.IsNullOrWhiteSpace(urlNorm) || !Uri.IsWellFormedUriString(urlNorm, UriKind.Absolute))
                return;

            Url = urlNorm;

            LoadingSpinner.IsActive = true;
            LoadingSpinner.Visibility = Visibility.Visible;
            IconPreview.Source = null;

            try
            {
                await IntentarCargarIconoDesdeUrl(CancellationToken.None);
            }
            finally
            {
                LoadingSpinner.IsActive = false;
                LoadingSpinner.Visibility = Visibility.Collapsed;
            }
        }

        public async Task<bool> IntentarCargarIconoDesdeUrl(CancellationToken token)
        {
            try
            {
                // Normalizar URL
                var urlNorm = NormalizarUrl(Url);
                if (string.IsNullOrWhiteSpace(urlNorm)) return false;

                // A URL that is not absolute makes this constructor throw, which the general catch
                // turns into false.
                var uri = new Uri(urlNorm);
                var faviconUrl = $"{uri.Scheme}://{uri.Host}/favicon.ico";

                using var req = new HttpRequestMessage(HttpMethod.Get, faviconUrl);
                // ResponseHeadersRead lets the status be checked before the body is read. The body
                // is then streamed to disk by CopyToAsync.
                using var resp = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, token);
                if (!resp.IsSuccessStatusCode) return false;

                // Carpeta: LocalApplicationData\Inutil_Launcher\icons
                var carpeta = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Inutil_Launcher", "icons");
                Directory.CreateDirectory(carpeta);

                // Nombre de archivo a partir del host (sin https://)
                var nombreArchivo = uri.Host.Replace('.', '_') + ".ico";
                var rutaArchivo = Path.Combine(carpeta, nombreArchivo);

                // Guardar como .ico
                await using (var fs = new FileStream(rutaArchivo, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // The server's bytes are written unchanged under the .ico name, whatever image
                    // format they are.
                    await resp.Content.CopyToAsync(fs, token);
                }

                // Ruta ABSOLUTA (no ms-appx)
                IconPath = rutaArchivo;

                // Mostrar
                await MostrarIconoAsync(rutaArchivo);
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("⚠️ Error al obtener icono: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Rebuilds the list from TvHelper.Secciones and falls back to "General" when it is empty.
        /// It picks the first entry only if no section is set yet.
        /// </summary>
        public void CargarSecciones()
        {
            Secciones.Clear();
            foreach (var s in TvHelper.Secciones.Select(x => x.Nombre)) Secciones.Add(s);
            if (Secciones.Count == 0) Secciones.Add("General");
            if (string.IsNullOrEmpty(Seccion)) Seccion = Secciones[0];
        }

        private void SeccionCombo_TextSubmitted(ComboBox sender, ComboBoxTextSubmittedEventArgs args)
        {
            // The case-insensitive check stops "tv" being added beside "TV". Seccion still takes
            // the text exactly as typed.
            if (!Secciones.Contains(args.Text, StringComparer.OrdinalIgnoreCase))
                Secciones.Add(args.Text);
            Seccion = args.Text;
        }

        /// <summary>
        /// WinUI desktop pickers need an owner window handle, so App.MainAppWindow must already be
        /// set when this runs.
        /// </summary>
        private async void PickIcon_Click(object sender, RoutedEventArgs e)
        {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".ico");
            picker.FileTypeFilter.Add(".png");
            picker.FileTypeFilter.Add(".jpg");
            picker.FileTypeFilter.Add(".jpeg");

            var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow!);
            InitializeWithWindow.Initialize(picker, hwnd);

            StorageFile? file = await picker.PickSingleFileAsync();
            if (file != null)
            {
                try
                {
                    var icoDir = System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "Inutil_Launcher", "icons");
                    System.IO.Directory.CreateDirectory(icoDir);

                    var ext = System.IO.Path.GetExtension(file.Name).ToLowerInvariant();
                    // The name comes from Nombre with spaces turned into underscores, so "My TV"
                    // and ".png" give "My_TV.png". When Nombre is blank, the picked file's own
                    // base name is used.
                    var fileName = !string.IsNullOrWhiteSpace(Nombre)
                        ? Nombre.Replace(" ", "_")
                        : System.IO.Path.GetFileNameWithoutExtension(file.Name);

                    var fullPath = System.IO.Path.Combine(icoDir, fileName + ext);

                    // ✅ Usar CopyAsync directamente desde el StorageFile original
                    var folder = await Windows.Storage.StorageFolder.GetFolderFromPathAsync(icoDir);
                    // ReplaceExisting lets picking again for the same entry overwrite the earlier
                    // copy.
                    await file.CopyAsync(folder, fileName + ext, Windows.Storage.NameCollisionOption.ReplaceExisting);

                    IconPath = fullPath;

                    await MostrarIconoAsync(fullPath);
                }
                catch (Exception ex)
                {
                    // On a failure, IconPath and the preview keep their earlier values.
                    Console.WriteLine("❌ Error al copiar icono: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Unlike the token overload, this one writes the normalized URL back to Url and rejects
        /// URLs that are not absolute before building a Uri. It drives the spinner through the
        /// dispatcher and hides it in the finally block, so every return path clears it. It cannot
        /// be cancelled.
        /// </summary>
        public async Task<bool> IntentarCargarIconoDesdeUrl()
        {
            try
            {
                // Normalizar
                Url = NormalizarUrl(Url);

                if (string.IsNullOrWhiteSpace(Url) || !Uri.IsWellFormedUriString(Url, UriKind.Absolute))
                    return false;

                var uri = new Uri(Url);
                string faviconUrl = $"{uri.Scheme}://{uri.Host}/favicon.ico";

                // Indicar al UI que estamos haciendo algo (en hilo UI)
                DispatcherQueue.TryEnqueue(() =>
                {
                    LoadingSpinner.Visibility = Visibility.Visible;
                    LoadingSpinner.IsActive = true;
                    IconPreview.Source = null;
                });

                Console.WriteLine($"🔍 Intentando obtener icono: {faviconUrl}");

                // GetAsync without a completion option buffers the whole body before returning.
                var response = await http.GetAsync(faviconUrl);
                if (!response.IsSuccessStatusCode)
                {
                    Console.WriteLine("⚠️ No se encontró favicon en " + faviconUrl);
                    return false;
                }


                // --- Guardar el icono en la carpeta de usuario ---
                var carpeta = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Inutil_Launcher", "icons");

                Directory.CreateDirectory(carpeta); // crea si no existe

                // nombre del archivo basado en el dominio (ej: google_com.ico)
                var nombreArchivo = uri.Host.Replace('.', '_') + ".ico";
                var rutaArchivo = Path.Combine(carpeta, nombreArchivo);

                // guardar como .ico
                await using (var fs = new FileStream(rutaArchivo, FileMode.Create, FileAccess.Write))
                {
                    await response.Content.CopyToAsync(fs);
                }

                // Actualiza la propiedad que se guardará en config.json
                IconPath = rutaArchivo; // guarda la ruta absoluta real

                // Mostrar en preview (en hilo UI)
                await MostrarIconoAsync(rutaArchivo);

                Console.WriteLine($"✅ Icono guardado en {rutaArchivo}");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("❌ Error al obtener icono: " + ex.Message);
                return false;
            }
            finally
            {
                DispatcherQueue.TryEnqueue(() =>
                {
                    LoadingSpinner.IsActive = false;
                    LoadingSpinner.Visibility = Visibility.Collapsed;
                });
            }
        }

        private string GenerarNombreDesdeUrl(string url)
        {
            try
            {
                var uri = new Uri(url);
                var host = uri.Host.Replace("www.", "");
                var baseName = host.Contains('.') ? host.Substring(0, host.IndexOf('.')) : host;

                // An empty baseName makes the indexing throw, and the catch turns that into an
                // empty string.
                return char.ToUpper(baseName[0]) + baseName.Substring(1);
            }
            catch
            {
                return string.Empty;
            }
        }

        private static string NormalizarUrl(string? url)
        {
            if (string.IsNullOrWhiteSpace(url)) return string.Empty;
            url = url.Trim();

            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                url = "https://" + url;

            if (url.EndsWith("/"))
                url = url[..^1];

            return url;
        }

        /// <summary>
        /// Does nothing if the file is missing. The image is decoded here and the result is only
        /// assigned on the UI queue, and the stream is disposed once decoding has finished.
        /// </summary>
        private async Task MostrarIconoAsync(string path)
        {
            if (!File.Exists(path))
                return;

            using var stream = File.OpenRead(path);
            var image = new BitmapImage();
            await image.SetSourceAsync(stream.AsRandomAccessStream());

            DispatcherQueue.TryEnqueue(() =>
            {
                IconPreview.Source = image;
            });
        }
    }
}
