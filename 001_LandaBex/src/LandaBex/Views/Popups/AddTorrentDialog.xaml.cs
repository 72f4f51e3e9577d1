/*
 * A dialog that collects the details needed to add a torrent: title, type, category, optional
 * parent torrent, image, and the share and no-download flags. The constructor fills in the path
 * and a title cleaned from the file name, then loads categories in the background. Choosing a type
 * other than "Base" shows the parent box and loads base torrents from the API, sorted by
 * edit-distance similarity to the title; typing in the suggest box filters that cached list. The
 * image search fetches URLs that the next and previous buttons cycle through. The primary button
 * copies the control values into the public properties, which callers read after the dialog
 * closes.
 */
using LandaBex.Helpers;
using LandaBex.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;
using WinIU3_Dalletro_Launcher.Services.Api;

namespace LandaBex.Views.Popups
{
    public sealed partial class AddTorrentDialog : ContentDialog
    {
        public string ArchivoPadreId { get; private set; }
        public bool NoDescargar { get; private set; }
        public string TorrentPath { get; private set; } = "";
        public string TipoSeleccionado { get; private set; } = "base";
        public string Titulo { get; private set; } = "";
        public string ImagenPath { get; private set; } = "";
        public string TorrentFileOriginalPath { get; private set; } = "";
    
        public string CategoriaSeleccionada { get; private set; } = "";
        public bool Compartir { get; private set; } = false;
        /// <summary>
        /// Stays false until the constructor ends, so CB_Tipo_SelectionChanged ignores selection
        /// events raised while the XAML is being built.
        /// </summary>
        public bool inicializadopopup = false;
        /// <summary>
        /// Holds the full sorted parent list so the text filter can narrow it without another API
        /// call; it starts empty rather than null.
        /// </summary>
        private List<CommunityDownloadItem> _todosLosPadres = new List<CommunityDownloadItem>();
        private List<string> ImagenesInternet = new();
        /// <summary>
        /// A value of -1 means no image is selected, and MostrarImagenActual does nothing for any
        /// index outside the list.
        /// </summary>
        private int ImagenActualIndex = -1;
        /// <summary>
        /// Static, so every dialog instance shares one client and one HttpClient.
        /// </summary>
        private static readonly ArchivosApiClient _archivosApi = new ArchivosApiClient(new System.Net.Http.HttpClient());


        public AddTorrentDialog(string torrentPath, XamlRoot root)
        {
            InitializeComponent();
            XamlRoot = root;
            TorrentPath = torrentPath;
            TB_RutaTorrent.Text = TorrentPath;
            // For example, "Serie_Temp 03.mkv.torrent" becomes "Serie_Temp".
            TB_Titulo.Text = ExtraerNombreLimpio(torrentPath);

            // This task is not awaited, so the category box may briefly be empty, and a failure is
            // only written to the debug output.
            CargarCategorias().ContinueWith(t => System.Diagnostics.Debug.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);


            inicializadopopup = true;
        }

        private void Dialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            Titulo = TB_Titulo.Text.Trim();
            Compartir = CHK_Compartir.IsChecked ?? false;
            NoDescargar = CHK_NoDescargar.IsChecked ?? false;
            CategoriaSeleccionada = CB_Categoria.SelectedItem?.ToString() ?? "";
            // Setting Cancel keeps the dialog open when the title is blank, but the properties
            // above have already been assigned.
            if (string.IsNullOrWhiteSpace(Titulo)) { args.Cancel = true; }
        }
        public async Task CargarCategorias()
        {
            var Categorias = await _archivosApi.ObtenerCategoriasLegibles();
            CB_Categoria.ItemsSource = Categorias;
            CB_Categoria.SelectedIndex = 0;
        }
        private List<CommunityDownloadItem> OrdenarPorSimilitud(List<CommunityDownloadItem> torrentsBase, string tituloActual)
        {
            // OrderByDescending is stable, so torrents with equal scores keep the order the API
            // returned.
            var resultado = torrentsBase
                .Select(x => new
                {
                    Torrent = x,
                    Score = StringSimilarity.Similarity(tituloActual, x.Titulo)
                })
                .OrderByDescending(x => x.Score)
                .Select(x => x.Torrent)
                .ToList();

            return resultado;
        }
        private async Task CargarPadresSugeridos()
        {

            var lista = await _archivosApi.ListarTorrentsBaseAsync();

            // On a null result, the combo box and the cached list keep their previous contents.
            if (lista == null) return;

            var titulo = TB_Titulo.Text;

            // Ordenar por similitud
            var ordenados = OrdenarPorSimilitud(lista, titulo);

            CB_TorrentPadre.DisplayMemberPath = "Titulo";
            CB_TorrentPadre.SelectedValuePath = "Id";
            CB_TorrentPadre.ItemsSource = ordenados;

            // Cached for ASB_TorrentPadre_TextChanged, which filters this list instead of the
            // combo box's current items.
            _todosLosPadres = ordenados;
        }
        private void ASB_TorrentPadre_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
        {
            if (_todosLosPadres == null) return;

            string texto = sender.Text?.Trim() ?? string.Empty;

            System.Collections.Generic.List<CommunityDownloadItem> filtrados;
            if (string.IsNullOrWhiteSpace(texto))
            {
                filtrados = _todosLosPadres;
            }
            else
            {
                // This is a case-insensitive substring match, and a null title counts as empty so
                // it matches nothing.
                filtrados = _todosLosPadres
                    .Where(x => (x.Titulo ?? string.Empty).Contains(texto, StringComparison.OrdinalIgnoreCase))
                    .ToList();
            }

            CB_TorrentPadre.DisplayMemberPath = "Titulo";
            CB_TorrentPadre.SelectedValuePath = "Id";
            CB_TorrentPadre.ItemsSource = filtrados;
        }

        public static string ExtraerNombreLimpio(string torrentPath)
        {
            string nombre = System.IO.Path.GetFileNameWithoutExtension(torrentPath);
            // The name is cut at its first dot, so "Juego.v2.final" becomes "Juego". A leading dot
            // at index 0 is left alone so the name does not become empty.
            int firstDot = nombre.IndexOf('.');
            if (firstDot > 0) nombre = nombre.Substring(0, firstDot);
            // Removes the trailing digits together with one optional separator, for example
            // "Serie_Temp 03" becomes "Serie_Temp".
            nombre = Regex.Replace(nombre, @"[-_ ]?\d+$", "");
            return nombre.Trim();
        }

        private async void MostrarImagenActual()
        {
            if (ImagenActualIndex < 0 || ImagenActualIndex >= ImagenesInternet.Count)
                return;

            string url = ImagenesInternet[ImagenActualIndex];

            // An invalid or relative URL makes the Uri constructor throw; the empty catch then
            // leaves the previous preview and ImagenPath unchanged.
            try
            {
                var bmp = new BitmapImage(new Uri(url));
                IMG_Preview.Source = bmp;

                // ImagenPath can therefore hold either a web URL from here or a local file path
                // from BTN_ExaminarImagen_Click.
                ImagenPath = url;
                TB_Imagen.Text = url;
            }
            catch
            {
            }
        }
        private async void BTN_ExaminarImagen_Click(object sender, RoutedEventArgs e)
        {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".png");
            picker.FileTypeFilter.Add(".jpg");
            picker.FileTypeFilter.Add(".jpeg");
            picker.FileTypeFilter.Add(".ico");

            // In a desktop WinUI app, a picker must be tied to a window handle before it is shown.
            var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
            InitializeWithWindow.Initialize(picker, hwnd);

            StorageFile file = await picker.PickSingleFileAsync();
            if (file != null)
            {
                ImagenPath = file.Path; ;
                TB_Imagen.Text = file.Path;

            }
        }

        private async void BTN_ExaminarTorrent_Click(object sender, RoutedEventArgs e)
        {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".torrent");

            var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
            InitializeWithWindow.Initialize(picker, hwnd);

            StorageFile file = await picker.PickSingleFileAsync();
            if (file != null)
            {
                // This updates TorrentFileOriginalPath and the text box only; TorrentPath keeps
                // the value given to the constructor.
                TorrentFileOriginalPath = file.Path; ;
                TB_RutaTorrent.Text = file.Path;
            }
        }

        private async void BTN_BuscarInternet_Click(object sender, RoutedEventArgs e)
        {
            if (ImagenesInternet != null)
            {
                // The old results and preview are cleared before the title is checked, so a blank
                // title leaves nothing shown.
                ImagenesInternet.Clear();
            }
            ImagenActualIndex = -1;
            IMG_Preview.Source = null;
            string titulo = TB_Titulo.Text.Trim();
            if (string.IsNullOrWhiteSpace(titulo))
            {
                return;
            }

            ImagenesInternet = await ImageInternetHelper.GetImagesFromInternet(TB_Titulo.Text, 200, 300, ImageSourceType.QwantImages);
            // When nothing is found, the index stays at -1, so no image is displayed.
            if (ImagenesInternet == null || ImagenesInternet.Count == 0) return;

            ImagenActualIndex = 0;
            MostrarImagenActual();


        }

        private void BTN_ImagenSiguiente_Click(object sender, RoutedEventArgs e)
        {
            if (ImagenesInternet.Count == 0) return;

            // The index wraps to the start; with 3 images, index 2 becomes 0.
            ImagenActualIndex = (ImagenActualIndex + 1) % ImagenesInternet.Count;
            MostrarImagenActual();
        }

        private void BTN_ImagenAnterior_Click(object sender, RoutedEventArgs e)
        {
            if (ImagenesInternet.Count == 0) return;

            // The index wraps to the end; with 3 images, index 0 becomes -1 and then 2.
            ImagenActualIndex--;
            if (ImagenActualIndex < 0)
                ImagenActualIndex = ImagenesInternet.Count - 1;

            MostrarImagenActual();
        }


        private void CB_TorrentPadre_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = CB_TorrentPadre.SelectedItem as CommunityDownloadItem;
            if (selectedItem != null)
            {
                // ArchivoPadreId becomes null whenever the selection is cleared, including when
                // the filter replaces ItemsSource.
                ArchivoPadreId = selectedItem.Id.ToString();
            }
            else
            {
                ArchivoPadreId = null;
            }
        }

        private void CB_Tipo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!inicializadopopup) { return; }
            // The type is chosen by comparing the item's displayed text. Only "Base" maps to the
            // lowercase "base"; any other type stores its display text as is.
            if ((CB_Tipo.SelectedItem as ComboBoxItem)?.Content?.ToString() == "Base")
            {
                TipoSeleccionado = "base";
                CB_TorrentPadre.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                TipoSeleccionado = (CB_Tipo.SelectedItem as ComboBoxItem)?.Content?.ToString();
                CB_TorrentPadre.Visibility = Visibility.Visible;
                // Each time a non-base type is chosen, the list is fetched again, which replaces
                // any filtered view.
                CargarPadresSugeridos().ContinueWith(t => System.Diagnostics.Debug.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// Scores two titles by their Levenshtein distance relative to the longer normalized
        /// string.
        /// </summary>
        public static class StringSimilarity
        {
            /// <summary>
            /// Devuelve un valor entre 0 y 1 donde 1 = exactamente igual.
            /// </summary>
            public static double Similarity(string s1, string s2)
            {
                if (string.IsNullOrWhiteSpace(s1) || string.IsNullOrWhiteSpace(s2))
                    return 0;

                s1 = Normalize(s1);
                s2 = Normalize(s2);

                int distance = LevenshteinDistance(s1, s2);
                int maxLength = Math.Max(s1.Length, s2.Length);

                // For example, "abc" and "abd" have distance 1 and maxLength 3, giving 1 - 1/3 ≈
                // 0.67.
                return 1.0 - (double)distance / maxLength;
            }

            /// <summary>
            /// Lowercases and turns underscores and hyphens into spaces, so "Mi_Juego" and "mi
            /// juego" compare as equal.
            /// </summary>
            private static string Normalize(string s)
            {
                return s
                    .ToLower()
                    .Replace("_", " ")
                    .Replace("-", " ")
                    .Trim();
            }

            private static int LevenshteinDistance(string s, string t)
            {
                // dp[i, j] holds the edit distance between the first i characters of s and the
                // first j characters of t, so memory grows with the product of both lengths.
                int[,] dp = new int[s.Length + 1, t.Length + 1];

                // Turning a prefix into the empty string takes one deletion per character, and the
                // reverse takes one insertion per character.
                for (int i = 0; i <= s.Length; i++)
                    dp[i, 0] = i;

                for (int j = 0; j <= t.Length; j++)
                    dp[0, j] = j;

                for (int i = 1; i <= s.Length; i++)
                {
                    for (int j = 1; j <= t.Length; j++)
                    {
                        int cost = (s[i - 1] == t[j - 1]) ? 0 : 1;

                        // Takes the cheapest of a deletion, an insertion, or a substitution, where
                        // a substitution is free when the characters match.
                        dp[i, j] = Math.Min(
                            Math.Min(dp[i - 1, j] + 1, dp[i, j - 1] + 1),
                            dp[i - 1, j - 1] + cost);
                    }
                }
                return dp[s.Length, t.Length];
            }
        }
    }
}
