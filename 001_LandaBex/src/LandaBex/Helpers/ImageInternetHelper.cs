/*
 * Finds candidate image URLs for a search text, and downloads and resizes a chosen image into a
 * temporary PNG. With the default source it drives one hidden WebView2 to load a Qwant
 * image-search JSON response and read it back through script. The control is created lazily on the
 * calling thread's dispatcher queue and kept in static fields. Any other source asks
 * SteamGridDBService for a game id and then for its covers. SaveImageToTemp writes the downloaded
 * bytes to a GUID-named file under local app data and passes that path to ResizeImage, which
 * writes a scaled PNG beside it and returns its path.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace LandaBex.Helpers
{
    public static class ImageInternetHelper
    {
        /// <summary>
        /// Shared by every Qwant search; it stays null until EnsureWebViewReady first creates it.
        /// </summary>
        private static WebView2 _webView;
        /// <summary>
        /// Set only after CoreWebView2 initialisation succeeds, so after a failed attempt the next
        /// call creates a new control and tries again.
        /// </summary>
        private static bool _initialized = false;


        // ================================================
        //  Inicializar WebView2
        // ================================================
        private static async Task EnsureWebViewReady()
        {
            if (_initialized)
                return;

            // GetForCurrentThread returns null on a thread without a dispatcher queue, so callers
            // must be on the UI thread, where the control is created.
            var dispatcher = DispatcherQueue.GetForCurrentThread();
            var tcs = new TaskCompletionSource<bool>();

            // TryEnqueue returns at once, so the method awaits tcs instead; it resumes only after
            // the callback has finished initialising or has failed.
            dispatcher.TryEnqueue(async () =>
            {
                try
                {
                    _webView = new WebView2
                    {
                        Width = 1,
                        Height = 1,
                        Visibility = Microsoft.UI.Xaml.Visibility.Collapsed
                    };

                    // CoreWebView2 cannot be used until this completes; Navigate and
                    // ExecuteScriptAsync in QwantImages depend on it.
                    await _webView.EnsureCoreWebView2Async();
                    _initialized = true;

                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("WEBVIEW INIT ERROR => " + ex.Message);
                    // Completing the task even on failure keeps the caller from waiting forever;
                    // the error goes only to the debug log.
                    tcs.TrySetResult(false);
                }
            });

            await tcs.Task;
        }


        // ================================================
        // SteamGridDB
        // ================================================
        private static readonly string SGDB_KEY = "";

        // ================================================
        // RAWG
        // ================================================
        private static readonly string RAWG_KEY = "";

        // ================================================
        // TMDB
        // ================================================
        private static readonly string TMDB_KEY = "";



        // ================================================
        // FUNCIÓN PRINCIPAL
        // ================================================
        public static async Task<List<string>?> GetImagesFromInternet(
            string searchText,
            int width,
            int height,
            ImageSourceType source = ImageSourceType.QwantImages
        )
        {
            // A blank search returns an empty list, while "no results" below returns null, so
            // callers must handle both.
            if (string.IsNullOrWhiteSpace(searchText))
                return new();

            if (source == ImageSourceType.QwantImages)
            {
                var imagenes = await QwantImages(searchText, width, height);
                return imagenes.Count > 0 ? imagenes : null;
            }

            // Every source other than QwantImages takes this path. An unknown game yields null;
            // otherwise the covers call's result is returned as is, with 10 passed along with the
            // id.
            int? gameId = await SteamGridDBService.SearchGameIdAsync(searchText);
            if (gameId == null)
                return null;

            var covers = await SteamGridDBService.GetCoversAsync(gameId.Value, 10);
            return covers;
        }





        // ================================================
        // QWANT IMAGES (scrape con WebView2 + DOM parser)
        // ================================================
        private static async Task<List<string>> QwantImages(string text, int minWidth, int minHeight)
        {
            await EnsureWebViewReady();

            var urls = new List<string>();
            // Guards against a control that was never created; the empty list then comes back as
            // null through GetImagesFromInternet.
            if (_webView == null)
                return urls;

            // The scrape runs inside a dispatcher callback, so its result is handed back through
            // tcs.
            var tcs = new TaskCompletionSource<List<string>>();
            var dispatcher = DispatcherQueue.GetForCurrentThread();

            dispatcher.TryEnqueue(async () =>
            {
                try
                {
                    // Asks for 50 results in the es_ES locale; EscapeDataString keeps spaces and
                    // '&' in the text from breaking the query string.
                    string url = "https://api.qwant.com/v3/search/images?count=50&offset=0&locale=es_ES&q=" +
                                 Uri.EscapeDataString(text);
                    var navTcs = new TaskCompletionSource<bool>();
                    // A local handler lets exactly this one navigation be awaited and the handler
                    // be removed afterwards; it completes navTcs with the navigation's success
                    // flag.
                    void OnNavigationCompleted(WebView2 s, CoreWebView2NavigationCompletedEventArgs e)
                    {
                        navTcs.TrySetResult(e.IsSuccess);
                    }
                    _webView.NavigationCompleted += OnNavigationCompleted;
                    _webView.CoreWebView2.Navigate(url);
                    await navTcs.Task;
                    // Removing the handler keeps handlers from piling up on the shared control
                    // across searches.
                    _webView.NavigationCompleted -= OnNavigationCompleted;

                    await Task.Delay(1200);

                    // The JSON response is shown as page text. ExecuteScriptAsync returns the
                    // script result JSON-encoded, so innerText arrives as a quoted string literal,
                    // which the deserialize step unwraps into the raw response before parsing.
                    string js = "document.body.innerText;";

                    var jsonString = await _webView.CoreWebView2.ExecuteScriptAsync(js);

                    jsonString = System.Text.Json.JsonSerializer.Deserialize<string>(jsonString);

                    using var doc = System.Text.Json.JsonDocument.Parse(jsonString);

                    // The expected shape is data.result.items[]; items lacking media, width or
                    // height are skipped.
                    if (doc.RootElement.TryGetProperty("data", out var data) &&
                        data.TryGetProperty("result", out var result) &&
                        result.TryGetProperty("items", out var items))
                    {
                        foreach (var item in items.EnumerateArray())
                        {
                            if (!item.TryGetProperty("media", out var media)) continue;
                            if (!item.TryGetProperty("width", out var w)) continue;
                            if (!item.TryGetProperty("height", out var h)) continue;

                            // A non-integer width or height throws here, and the catch below keeps
                            // the URLs gathered so far.
                            int W = w.GetInt32();
                            int H = h.GetInt32();

                            // For example, with minWidth 600 and minHeight 900, an item of
                            // 1200x1600 is kept and one of 800x600 is dropped.
                            if (W >= minWidth && H >= minHeight)
                                urls.Add(media.GetString());

                            // Stops at 10 accepted URLs even though 50 items were requested.
                            if (urls.Count >= 10)
                                break;
                        }
                    }

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("QWANT ERROR => " + ex.Message);
                }

                // Placed after the catch so the caller always resumes, with a list that may be
                // partial or empty.
                tcs.SetResult(urls);
            });

            return await tcs.Task;
        }




        // ================================================
        // LIMPIAR TÍTULO (nombres de release / archivo)
        // ================================================
        public static string CleanGameTitle(string? title)
        {
            if (string.IsNullOrWhiteSpace(title))
                return string.Empty;

            // Quitar extensión de archivo y etiquetas entre corchetes o paréntesis
            var limpio = System.Text.RegularExpressions.Regex.Replace(title, @"\.(torrent|iso|zip|rar|7z|exe)$", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Tags are replaced by a space rather than removed, so the words on each side don't
            // merge.
            limpio = System.Text.RegularExpressions.Regex.Replace(limpio, @"\[[^\]]*\]|\([^\)]*\)", " ");

            // Separadores de release (puntos, guiones bajos) como espacios
            limpio = System.Text.RegularExpressions.Regex.Replace(limpio, @"[._]+", " ");

            // Grupo de release al final en mayúsculas ("Juego-CODEX")
            limpio = System.Text.RegularExpressions.Regex.Replace(limpio, @"-[A-Z0-9]{3,}\s*$", " ");

            // Collapses the spaces left by earlier steps and trims spaces and hyphens at both
            // ends. Example: "Hollow_Quest.v1.2.(Repack)-GRP7.zip" loses ".zip" and "(Repack)",
            // its dots and underscores become spaces, "-GRP7" is dropped, and the result is
            // "Hollow Quest v1 2".
            return System.Text.RegularExpressions.Regex.Replace(limpio, @"\s+", " ").Trim(' ', '-');
        }


        // ================================================
        // GUARDAR IMAGEN + REDIMENSIONAR
        // ================================================
        public static async Task<string?> SaveImageToTemp(string imageUrl, int width, int height)
        {
            try
            {
                // A new client is made for each call and disposed when the method ends.
                using var client = new HttpClient();
                var bytes = await client.GetByteArrayAsync(imageUrl);

                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Inutil_Launcher", "tempImages");

                Directory.CreateDirectory(folder);

                // A fresh GUID name avoids collisions between calls. The .png extension is used
                // whatever the real format, because ResizeImage's decoder detects the format from
                // the content.
                string originalPath = Path.Combine(folder, $"{Guid.NewGuid()}.png");

                await File.WriteAllBytesAsync(originalPath, bytes);

                // Both the original and the resized file stay in the folder; only the resized path
                // is returned.
                return await ResizeImage(originalPath, width, height);
            }
            catch (Exception ex)
            {
                // Any download, file or decode failure ends here and yields null.
                System.Diagnostics.Debug.WriteLine("SAVE ERROR => " + ex.Message);
                return null;
            }
        }


        // ================================================
        // REDIMENSIONAR IMÁGENES (WinRT)
        // ================================================
        private static async Task<string> ResizeImage(string inputPath, int width, int height)
        {
            var file = await StorageFile.GetFileFromPathAsync(inputPath);

            using var stream = await file.OpenAsync(FileAccessMode.Read);
            var decoder = await BitmapDecoder.CreateAsync(stream);


            using var streamOut = new InMemoryRandomAccessStream();

            // Decodes to 32-bit BGRA with premultiplied alpha, then re-encodes as PNG into memory.
            var softwareBitmap = await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
            var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, streamOut);
            encoder.SetSoftwareBitmap(softwareBitmap);

            // Width and height are set independently, so the aspect ratio is not kept: a 400x600
            // image asked for at 200x200 comes out squashed into a square.
            encoder.BitmapTransform.ScaledWidth = (uint)width;
            encoder.BitmapTransform.ScaledHeight = (uint)height;

            // The scaling and PNG encoding take effect here, writing into streamOut.
            await encoder.FlushAsync();

            // The output name comes from the input, so "abc.png" becomes "abc_resized.png" in the
            // same folder.
            string outPath = Path.Combine(Path.GetDirectoryName(inputPath),
                Path.GetFileNameWithoutExtension(inputPath) + "_resized.png");

            using var fileStream = File.OpenWrite(outPath);

            // After encoding, the position sits at the end of the stream; without rewinding, the
            // copy would write nothing.
            streamOut.Seek(0);

            await streamOut.AsStream().CopyToAsync(fileStream);

            return outPath;
        }
    }
}
