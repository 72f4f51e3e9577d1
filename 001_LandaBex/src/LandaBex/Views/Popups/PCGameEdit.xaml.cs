/*
 * Edits the details of a PC game entry and previews its icon. Setting the executable path or the
 * icon path starts an icon load without waiting for it: the executable route extracts the icon
 * associated with the file, and the file route opens the image directly. Both routes pass a GDI+
 * bitmap to MostrarIconoAsync, which re-encodes it as PNG in memory, decodes it into a WinUI
 * BitmapImage and assigns it to IconPreview. If a load fails, the error is written to the console
 * and the preview is left unchanged.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using WinRT.Interop;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace LandaBex.Views.Popups
{
    public sealed partial class PCGameEdit : UserControl
    {
        public string Nombre { get; set; }
        public string Seccion { get; set; }

        private string _rutaExe;
        public string RutaEjecutable
        {
            get => _rutaExe;
            set
            {
                _rutaExe = value;
                // The load is discarded rather than awaited, so the setter returns at once, and
                // failures are caught inside the method instead of reaching the caller.
                _ = CargarIconoDesdeExe(value);
            }
        }

        public string CarpetaInstalacion { get; set; }
        private string _iconPath;
        public string IconPath
        {
            get => _iconPath;
            set
            {
                _iconPath = value;
                _ = CargarIconoDesdeArchivo(value);
            }
        }

        public string SitioWeb { get; set; }
        public string Categoria { get; set; }
        public string Argumentos { get; set; }

        public ObservableCollection<string> Secciones { get; } = new();

        public PCGameEdit()
        {
            InitializeComponent();
        }

        public void CargarSecciones(IEnumerable<string> secciones)
        {
            Secciones.Clear();
            foreach (var s in secciones)
                Secciones.Add(s);

            // Only a blank selection is replaced, and only with the first item, so an existing
            // Seccion is kept even when the new list does not contain it.
            if (string.IsNullOrWhiteSpace(Seccion) && Secciones.Count > 0)
                Seccion = Secciones[0];
        }

        private async void PickIcon_Click(object sender, RoutedEventArgs e)
        {
            var picker = new FileOpenPicker();
            picker.FileTypeFilter.Add(".ico");
            picker.FileTypeFilter.Add(".png");

            var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
            // In a desktop WinUI app, the picker must be given its owner window handle before it
            // is shown.
            InitializeWithWindow.Initialize(picker, hwnd);

            StorageFile file = await picker.PickSingleFileAsync();
            // PickSingleFileAsync returns null when the user cancels, which leaves the current
            // icon in place.
            if (file != null)
            {
                IconPath = file.Path;
                await CargarIconoDesdeArchivo(file.Path);
            }
        }

        private async Task CargarIconoDesdeExe(string exePath)
        {
            try
            {
                // File.Exists returns false for a null or empty path, so an unset path ends here
                // without an error.
                if (!File.Exists(exePath)) return;

                using var icon = System.Drawing.Icon.ExtractAssociatedIcon(exePath);
                if (icon == null) return;

                using var bmp = icon.ToBitmap();
                await MostrarIconoAsync(bmp);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("⚠️ No se pudo extraer icono del exe: " + ex.Message);
            }
        }

        private async Task CargarIconoDesdeArchivo(string path)
        {
            try
            {
                if (!File.Exists(path)) return;

                using var bmp = new Bitmap(path);
                await MostrarIconoAsync(bmp);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("⚠️ No se pudo cargar icono: " + ex.Message);
            }
        }

        private async Task MostrarIconoAsync(Bitmap bmp)
        {
            using var ms = new MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // The stream is rewound after Save so that SetSourceAsync reads the PNG from its first
            // byte.
            ms.Position = 0;

            var image = new BitmapImage();
            await image.SetSourceAsync(ms.AsRandomAccessStream());

            DispatcherQueue.TryEnqueue(() =>
            {
                IconPreview.Source = image;
            });
        }
    }
}
