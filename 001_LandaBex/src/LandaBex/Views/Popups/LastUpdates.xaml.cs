/*
 * Shows a dialog of launcher changes downloaded over HTTP, and keeps a per-user record of the last
 * version marked as seen. Static DebeMostrarse compares a version with the text in the record
 * file, and MarcarComoVista writes that file. The dialog calls MarcarComoVista as it closes when
 * markAsSeen is set. On first load it downloads a text file, parses it with ParsearTxt into a
 * title and sections, and renders each section as a bordered block in SP_Changes. It then
 * downloads a header image with the same HttpClient; a failure in the text path replaces the
 * content with an error block and clears the image.
 */
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using WinRT.Interop;

namespace LandaBex.Views.Popups
{
    public sealed partial class LastUpdates : ContentDialog
    {
        private readonly string _version;
        private readonly bool _markAsSeen;
        /// <summary>
        /// Set on the first Loaded event, so a repeated Loaded does not start a second download.
        /// </summary>
        private bool _loadedOnce;

        private const string InfoUrl = "https://launcher-updates.example/files/LattestInfo.txt";
        /// <summary>
        /// A failure to fetch this image leaves the parsed text on screen.
        /// </summary>
        private const string ImageUrl = "https://launcher-updates.example/files/LattestInfo.png";

        /// <summary>
        /// Per-user folder under local application data, created on demand by MarcarComoVista.
        /// </summary>
        private static readonly string BasePath =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "InutilLauncher",
                "updates");

        /// <summary>
        /// Holds only the raw version string last marked as seen.
        /// </summary>
        private static readonly string LastSeenFile =
            Path.Combine(BasePath, "last_seen_version.txt");

        public LastUpdates(string version, bool markAsSeen = true)
        {
            InitializeComponent();
            _version = version;
            _markAsSeen = markAsSeen;

            // Placeholder texts shown until CargarDesdeInternetAsync replaces them.
            TB_Version.Text = $"Cambios en la versión {version}";
            TB_Subtitle.Text = "Cargando cambios...";

            Closing += LastUpdates_Closing;
            Loaded += LastUpdates_Loaded;
        }

        /// <summary>
        /// Exceptions from loading are caught inside CargarDesdeInternetAsync, so none escape this
        /// async void handler.
        /// </summary>
        private async void LastUpdates_Loaded(object sender, RoutedEventArgs e)
        {
            if (_loadedOnce)
                return;

            _loadedOnce = true;
            await CargarDesdeInternetAsync();
        }

        private void LastUpdates_Closing(ContentDialog sender, ContentDialogClosingEventArgs args)
        {
            // Runs on every close of the dialog, so DebeMostrarse returns false for this version
            // afterwards.
            if (_markAsSeen)
                MarcarComoVista(_version);
        }

        /// <summary>
        /// Returns true when no record exists or the stored text differs from version, ignoring
        /// case; a blank version gives false. Any I/O error gives true, so an unreadable record
        /// shows the dialog. Example: stored "1.2.0" against "1.2.0" gives false, against "1.3.0"
        /// gives true.
        /// </summary>
        public static bool DebeMostrarse(string version)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(version))
                    return false;

                if (!File.Exists(LastSeenFile))
                    return true;

                // Trim ignores surrounding whitespace such as a trailing newline.
                string lastVersion = File.ReadAllText(LastSeenFile).Trim();
                return !string.Equals(lastVersion, version, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Overwrites the record; a blank version or an I/O error leaves it unchanged without
        /// reporting.
        /// </summary>
        public static void MarcarComoVista(string version)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(version))
                    return;

                // Needed before the first write; it does nothing if the folder already exists.
                Directory.CreateDirectory(BasePath);
                File.WriteAllText(LastSeenFile, version);
            }
            catch
            {
                // ignorar
            }
        }

        /// <summary>
        /// Each call clears and rebuilds SP_Changes, so it can be called again.
        /// </summary>
        public async Task CargarDesdeInternetAsync()
        {
            try
            {
                // Disposed when this method ends, after the image download that reuses it.
                using var client = new HttpClient();
                // The timeout applies to each request, text and image.
                client.Timeout = TimeSpan.FromSeconds(15);

                string rawText = await client.GetStringAsync(InfoUrl);
                var info = ParsearTxt(rawText);

                // An empty file or an empty first block falls back to the version text.
                TB_Version.Text = string.IsNullOrWhiteSpace(info.Title)
                    ? $"Cambios en la versión {_version}"
                    : info.Title;

                TB_Subtitle.Text = "Últimos cambios del launcher.";

                SP_Changes.Children.Clear();

                if (info.Sections.Count == 0)
                {
                    SP_Changes.Children.Add(CrearBloqueTexto("No hay cambios detallados disponibles."));
                }
                else
                {
                    foreach (var section in info.Sections)
                        SP_Changes.Children.Add(CrearBloqueSeccion(section));
                }

                // Image errors are handled inside, so they never reach the catch below and the
                // parsed changes stay visible.
                await CargarImagenDesdeInternetAsync(client);
            }
            catch (Exception ex)
            {
                // Download, parse or render failures all end here; partial content is cleared and
                // the exception message is shown.
                TB_Subtitle.Text = "No se pudieron cargar los cambios.";
                SP_Changes.Children.Clear();
                SP_Changes.Children.Add(CrearBloqueTexto("❌ Error cargando novedades: " + ex.Message));
                IMG_Header.Source = null;
            }
        }

        private async Task CargarImagenDesdeInternetAsync(HttpClient client)
        {
            try
            {
                byte[] bytes = await client.GetByteArrayAsync(ImageUrl);

                using var ms = new MemoryStream(bytes);
                var ras = ms.AsRandomAccessStream();
                var bmp = new BitmapImage();

                // A download or decode failure leaves the header without an image.
                bmp.SetSource(ras);
                IMG_Header.Source = bmp;
            }
            catch
            {
                IMG_Header.Source = null;
            }
        }

        /// <summary>
        /// Splits the text into blocks separated by blank lines; the first block is the title. A
        /// later block of one line that does not start with a dash and has at most 60 characters is
        /// a heading that takes the next block as its items. Any other block becomes an untitled
        /// section of its own lines. Example: "v2\n\nNovedades\n\n- A\n- B\n\n- C" gives title
        /// "v2", a section "Novedades" with A and B, and an untitled section with C.
        /// </summary>
        private UpdateInfo ParsearTxt(string raw)
        {
            var info = new UpdateInfo();

            if (string.IsNullOrWhiteSpace(raw))
                return info;

            // Removing carriage returns lets Windows line endings match the "\n\n" and "\n" splits
            // below.
            string clean = raw.Replace("\r", "").Trim();

            // Everything from the first long dash rule onward is dropped; without a rule the whole
            // text is kept.
            int cutIndex = clean.IndexOf("----------------------------------------------------------------------", StringComparison.Ordinal);
            string contentBeforeCorrections = cutIndex >= 0
                ? clean.Substring(0, cutIndex).Trim()
                : clean;

            if (string.IsNullOrWhiteSpace(contentBeforeCorrections))
                return info;

            // Three or more newlines still separate blocks: the empty or whitespace-only pieces
            // are removed.
            var blocks = contentBeforeCorrections
                .Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Where(p => !string.IsNullOrWhiteSpace(p))
                .ToList();

            if (blocks.Count == 0)
                return info;

            // Primer bloque = título principal
            info.Title = blocks[0];

            // Resto = cambios
            for (int i = 1; i < blocks.Count; i++)
            {
                string blockText = blocks[i].Trim();
                var blockLines = blockText
                    .Split('\n', StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim())
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .ToList();

                if (blockLines.Count == 0)
                    continue;

                // The 60-character limit keeps a single long line from being read as a heading.
                bool isSectionTitle =
                    blockLines.Count == 1 &&
                    !blockLines[0].StartsWith("-") &&
                    blockLines[0].Length <= 60;

                if (isSectionTitle)
                {
                    var section = new UpdateSection
                    {
                        Title = blockLines[0]
                    };

                    // The following block becomes the items whatever its shape, even if it would
                    // itself qualify as a heading.
                    if (i + 1 < blocks.Count)
                    {
                        string nextBlock = blocks[i + 1].Trim();
                        var nextLines = nextBlock
                            .Split('\n', StringSplitOptions.RemoveEmptyEntries)
                            .Select(x => x.Trim())
                            .Where(x => !string.IsNullOrWhiteSpace(x))
                            .ToList();

                        // TrimStart strips a leading run of dashes and spaces, so "- - x" becomes
                        // "x"; the bullet is added when rendering.
                        foreach (var line in nextLines)
                            section.Items.Add(line.TrimStart('-', ' '));

                        info.Sections.Add(section);
                        // Skips the block just consumed.
                        i++;
                    }
                    else
                    {
                        // A heading in the last block becomes a section with no items.
                        info.Sections.Add(section);
                    }
                }
                else
                {
                    var section = new UpdateSection();

                    foreach (var line in blockLines)
                        section.Items.Add(line.TrimStart('-', ' '));

                    info.Sections.Add(section);
                }
            }

            return info;
        }

        /// <summary>
        /// Builds a card with a blue semibold heading only when the section has a title, then one
        /// bullet line per item.
        /// </summary>
        private UIElement CrearBloqueSeccion(UpdateSection section)
        {
            var stack = new StackPanel
            {
                Spacing = 8
            };

            if (!string.IsNullOrWhiteSpace(section.Title))
            {
                stack.Children.Add(new TextBlock
                {
                    Text = section.Title,
                    FontSize = 18,
                    FontWeight = FontWeights.SemiBold,
                    Foreground = new SolidColorBrush(Microsoft.UI.Colors.DeepSkyBlue),
                    TextWrapping = TextWrapping.WrapWholeWords
                });
            }

            foreach (var item in section.Items)
            {
                stack.Children.Add(new TextBlock
                {
                    Text = $"• {item}",
                    FontSize = 14,
                    Foreground = new SolidColorBrush(Microsoft.UI.Colors.White),
                    TextWrapping = TextWrapping.WrapWholeWords
                });
            }

            // Same border and colours as CrearBloqueTexto, so message blocks look like change
            // cards.
            return new Border
            {
                Background = new SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 27, 27, 27)),
                BorderBrush = new SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 48, 48, 48)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(12),
                Child = stack
            };
        }

        private UIElement CrearBloqueTexto(string text)
        {
            return new Border
            {
                Background = new SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 27, 27, 27)),
                BorderBrush = new SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 48, 48, 48)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(12),
                Child = new TextBlock
                {
                    Text = text,
                    TextWrapping = TextWrapping.WrapWholeWords,
                    FontSize = 14,
                    Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
                }
            };
        }

        /// <summary>
        /// Title defaults to empty, so the caller's blank check falls back to the version text.
        /// </summary>
        private sealed class UpdateInfo
        {
            public string Title { get; set; } = "";
            public List<UpdateSection> Sections { get; set; } = new();
        }

        private sealed class UpdateSection
        {
            public string Title { get; set; } = "";
            public List<string> Items { get; set; } = new();
        }
    }
}
