/*
 * Game page that offers one button to install or launch Minecraft and a carousel of 40 numbered
 * skin PNGs. On Loaded it creates the launcher helper, asks whether Minecraft is installed, and
 * only then subscribes the button's click handler. The handler picks install or launch from the
 * button's current label, then asks the helper to re-verify the installation. Each carousel move
 * downloads the skin at the current index, decodes it into a Win2D bitmap and redraws the canvas,
 * which paints body parts cut from the skin texture at six times their size.
 */
using InutilDock;
using LandaBex.Helpers;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.Graphics.Canvas.UI.Xaml;
using Microsoft.Graphics.Canvas;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;

namespace LandaBex.Views.GamePanels
{
    public sealed partial class Minecraft : Page
    {
        /// <summary>
        /// Filled once in the constructor with 40 URLs; never changed afterwards.
        /// </summary>
        private readonly List<string> _skins = new();
        /// <summary>
        /// The previous and next buttons wrap it with modulo, so it stays within 0 to Count-1.
        /// </summary>
        private int _indiceActual = 0;
        /// <summary>
        /// Null until Loaded runs; every method that uses it relies on
        /// ComprobarInstalacionMinecraft subscribing the click handler only after this is set.
        /// </summary>
        private MinecraftLauncherHelper? _helper;
        /// <summary>
        /// Holds the most recently decoded skin; while it is null, SkinCanvas_Draw paints nothing.
        /// </summary>
        private CanvasBitmap? _skinBitmap;
        /// <summary>
        /// Set from the tapped image's source; BT_UsarSkin_Click returns early while it is null or
        /// empty.
        /// </summary>
        private string? _selectedSkinUrl;

        public Minecraft()
        {
            this.InitializeComponent();
            // The list must be filled before MostrarSkinActual reads index 0.
            CargarSkins();
            MostrarSkinActual();
            Loaded += Minecraft_Loaded;
        }

        private async void Minecraft_Loaded(object sender, RoutedEventArgs e)
        {
            _helper = new MinecraftLauncherHelper(TXT_Progreso, this.DispatcherQueue);
            await ComprobarInstalacionMinecraft();
        }

        private async void BT_InstalarIniciar_Click(object sender, RoutedEventArgs e)
        {
            // The mode comes from the button label: "Iniciar Minecraft" contains "Iniciar", while
            // "Instalar Minecraft" and "Instalando..." do not.
            if (BT_InstalarIniciar.Content.ToString().Contains("Iniciar"))
                await IniciarMinecraftAsync();
            else
                await InstalarMinecraftAsync();

            // Runs after either action, so the button and the text reflect the helper's fresh
            // check.
            _helper.VerificarInstalacionMinecraft(BT_InstalarIniciar, TXT_Progreso, this.DispatcherQueue);
        }

        private async Task IniciarMinecraftAsync()
        {
            BT_InstalarIniciar.IsEnabled = false;
            TXT_Progreso.Text = "🚀 Iniciando Minecraft...";

            try
            {
                await _helper.LanzarMinecraft();

                using Process procesoJava = _helper.EsperarProcesoJava(15000);

                // A null result means the helper found no Java process for the 15000 argument; the
                // method stops there with the button re-enabled.
                if (procesoJava == null)
                {
                    TXT_Progreso.Text = "⚠️ No se detectó proceso Java. Puede que el juego no se haya iniciado correctamente.";
                    BT_InstalarIniciar.IsEnabled = true;
                    return;
                }

                TXT_Progreso.Text = "🎮 Minecraft en ejecución...";
                PB_Instalacion.Visibility = Visibility.Visible;
                PB_Instalacion.IsIndeterminate = true;

                // WaitForExit blocks, so it runs on the thread pool; the await resumes on the UI
                // context, which lets the lines after it touch controls.
                await Task.Run(() =>
                {
                    procesoJava.WaitForExit();
                });

                TXT_Progreso.Text = "✅ Minecraft cerrado correctamente.";
                PB_Instalacion.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                TXT_Progreso.Text = "❌ Error al iniciar Minecraft: " + ex.Message;
            }
            finally
            {
                // Runs on every path, including the early return and the catch.
                BT_InstalarIniciar.IsEnabled = true;
            }
        }

        private async Task InstalarMinecraftAsync()
        {
            BT_InstalarIniciar.IsEnabled = false;
            BT_InstalarIniciar.Content = "Instalando...";
            BT_InstalarIniciar.Background = new SolidColorBrush(Colors.Gray);

            PB_Instalacion.Visibility = Visibility.Visible;
            PB_Instalacion.IsIndeterminate = true;
            TXT_Progreso.Visibility = Visibility.Visible;
            TXT_Progreso.Text = "⚙️ Preparando instalación...";

            try
            {
                await _helper.InstalarMinecraft(TXT_Progreso, PB_Instalacion);

                TXT_Progreso.Text = "🎮 Instalación completada correctamente.";
                PB_Instalacion.Visibility = Visibility.Collapsed;
                BT_InstalarIniciar.Content = "Iniciar Minecraft";
                BT_InstalarIniciar.Background = new SolidColorBrush(Colors.DarkGreen);
            }
            catch (Exception ex)
            {
                TXT_Progreso.Text = "❌ Error durante la instalación: " + ex.Message;
                // On failure the label stays "Instalando..." and the background stays gray here;
                // the helper check in BT_InstalarIniciar_Click runs afterwards.
                PB_Instalacion.Visibility = Visibility.Collapsed;
            }
            finally
            {
                BT_InstalarIniciar.IsEnabled = true;
            }
        }

        private async Task ComprobarInstalacionMinecraft()
        {
            bool instalado = await _helper.MinecraftInstalado();

            if (instalado)
            {
                BT_InstalarIniciar.Content = "Iniciar Minecraft";
                BT_InstalarIniciar.Background = new SolidColorBrush(Colors.DarkGreen);
                BT_InstalarIniciar.IsEnabled = true;
                PB_Instalacion.Visibility = Visibility.Collapsed;
                TXT_Progreso.Text = "✅ Minecraft detectado.";
            }
            else
            {
                BT_InstalarIniciar.Content = "Instalar Minecraft";
                BT_InstalarIniciar.Background = new SolidColorBrush(Colors.Orange);
                BT_InstalarIniciar.IsEnabled = true;
                PB_Instalacion.Visibility = Visibility.Collapsed;
                TXT_Progreso.Text = "⚠️ Minecraft no encontrado. Instálalo para continuar.";
            }

            // Removing before adding leaves exactly one subscription even if Loaded fires again;
            // without it, one click would start install or launch several times.
            BT_InstalarIniciar.Click -= BT_InstalarIniciar_Click;
            BT_InstalarIniciar.Click += BT_InstalarIniciar_Click;
        }



        private void CargarSkins()
        {
            for (int i = 1; i <= 40; i++)
            {
                // D2 pads to two digits: 1 becomes "01" and 40 stays "40".
                string num = i.ToString("D2");
                _skins.Add($"https://skins.example/images/Juegos/Minecraft/Skins/{num}.png");
            }
        }

        private void MostrarSkinActual()
        {
            if (_skins.Count == 0) return;
            string url = _skins[_indiceActual];
            CargarSkin(url);
        }

        /// <summary>
        /// Because this is async void, every failure is caught here; a failed download silently
        /// keeps the previous bitmap on screen.
        /// </summary>
        private async void CargarSkin(string url)
        {
            try
            {
                using var http = new System.Net.Http.HttpClient();
                var bytes = await http.GetByteArrayAsync(url);
                using var stream = new Windows.Storage.Streams.InMemoryRandomAccessStream();
                await stream.WriteAsync(bytes.AsBuffer());
                // Rewinds to the start so the decoder reads the written bytes rather than starting
                // at the end.
                stream.Seek(0);

                var bitmap = await CanvasBitmap.LoadAsync(SkinCanvas, stream);
                // Discards stale results: if the user presses next twice from index 3, a download
                // of 04 that finishes after 05 became current is dropped.
                if (url != _skins[_indiceActual]) return;
                _skinBitmap = bitmap;
                SkinCanvas.Invalidate();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Source rectangles are skin texture pixels, and destination sizes are multiplied by scale
        /// 6. The head is 54x48 at (45,0), the torso 60x72 at y=48, and the arms 24x72 at x=21 and
        /// x=99. The legs are 24x72 at y=120, with x=47 and x=73. Both arms draw the same texture
        /// region, as do both legs.
        /// </summary>
        private void SkinCanvas_Draw(CanvasControl sender, CanvasDrawEventArgs args)
        {
            if (_skinBitmap == null) return;
            var ds = args.DrawingSession;

            float scale = 6f;
            float offsetX = 45, offsetY = 0;

            // Cabeza
            var src = new Windows.Foundation.Rect(8, 8, 8, 8);
            ds.DrawImage(_skinBitmap, new Windows.Foundation.Rect(offsetX, offsetY, 9 * scale, 8 * scale), src);

            // Torso
            src = new Windows.Foundation.Rect(20, 20, 8, 12);
            ds.DrawImage(_skinBitmap, new Windows.Foundation.Rect(offsetX, offsetY + 8 * scale, 10 * scale, 12 * scale), src);

            // Brazo izquierdo
            var srcLA = new Windows.Foundation.Rect(44, 20, 4, 12);
            ds.DrawImage(_skinBitmap, new Windows.Foundation.Rect(offsetX - 4 * scale, offsetY + 8 * scale, 4 * scale, 12 * scale), srcLA);

            // Brazo derecho
            var srcRA = new Windows.Foundation.Rect(44, 20, 4, 12);
            ds.DrawImage(_skinBitmap, new Windows.Foundation.Rect(offsetX + 9 * scale, offsetY + 8 * scale, 4 * scale, 12 * scale), srcRA);

            // Pierna izquierda
            var srcLL = new Windows.Foundation.Rect(4, 20, 4, 12);
            ds.DrawImage(_skinBitmap, new Windows.Foundation.Rect(offsetX - 10 + 2 * scale, offsetY + 20 * scale, 4 * scale, 12 * scale), srcLL);

            // Pierna derecha
            var srcRL = new Windows.Foundation.Rect(4, 20, 4, 12);
            ds.DrawImage(_skinBitmap, new Windows.Foundation.Rect(offsetX - 8 + 2 * scale + 4 * scale, offsetY + 20 * scale, 4 * scale, 12 * scale), srcRL);
        }


        private void BT_SkinAnterior_Click(object sender, RoutedEventArgs e)
        {
            if (_skins.Count == 0) return;
            // Adding Count keeps the dividend non-negative: from 0 this gives (0-1+40)%40 = 39.
            _indiceActual = (_indiceActual - 1 + _skins.Count) % _skins.Count;
            MostrarSkinActual();
        }

        private void BT_SkinSiguiente_Click(object sender, RoutedEventArgs e)
        {
            if (_skins.Count == 0) return;
            // From 39 this gives 40%40 = 0.
            _indiceActual = (_indiceActual + 1) % _skins.Count;
            MostrarSkinActual();
        }

        private void SkinBorder_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Reacts only when the Border directly wraps an Image whose source is a BitmapImage;
            // any other tap is ignored.
            if (sender is Border border && border.Child is Image img && img.Source is Microsoft.UI.Xaml.Media.Imaging.BitmapImage bmp)
            {
                _selectedSkinUrl = bmp.UriSource.ToString();

                MostrarSkinSeleccionada(_selectedSkinUrl);
            }
        }
        private void MostrarSkinSeleccionada(string skinUrl)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        private void BT_UsarSkin_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_selectedSkinUrl)) return;
        }

        private void BT_CargarSkin_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SkinBorder_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            // Hover highlight; PointerExited restores gray.
            if (sender is Border border)
                border.BorderBrush = new SolidColorBrush(Colors.LimeGreen);
        }

        private void SkinBorder_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            if (sender is Border border)
                border.BorderBrush = new SolidColorBrush(Colors.Gray);
        }
    }
}
