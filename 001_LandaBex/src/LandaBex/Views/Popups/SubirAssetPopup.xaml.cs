/*
 * Lets the user choose a local file and upload it as a server icon or launcher image through
 * CrearServerApiClient. The constructor sets the title and hint from the upload type. The
 * choose-file button opens a picker filtered by that type and stores the path. The primary button
 * then uploads that path with the API method matching the type and keeps the returned resource in
 * AssetSubido. Pressing the primary button before a file is picked cancels the close and shows a
 * warning instead.
 */
using LandaBex.Domain;
using LandaBex.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.IO;
using Windows.Storage;
using Windows.Storage.Pickers;
using WinRT.Interop;


namespace LandaBex.Views.Popups
{
    public sealed partial class SubirAssetPopup : ContentDialog
    {
        private readonly ServerUploadType _tipo;
        private readonly CrearServerApiClient _api;

        public ServerResourceDto AssetSubido { get; private set; }

        /// <summary>
        /// This is null until a file is picked, and each later pick replaces it.
        /// </summary>
        private string _filePath;

        public SubirAssetPopup(
            ServerUploadType tipo,
            CrearServerApiClient api,
            XamlRoot xamlRoot)
        {
            this.InitializeComponent();
            _tipo = tipo;
            _api = api;
            this.XamlRoot = xamlRoot;

            ConfigurarTexto();

            this.PrimaryButtonClick += OnPrimaryButtonClick;
        }

        void ConfigurarTexto()
        {
            // Other upload types keep the XAML text, and the upload switch also yields null for
            // them.
            switch (_tipo)
            {
                case ServerUploadType.Icon:
                    Title = "Subir icono (.ico)";
                    TB_Info.Text = "Selecciona un archivo .ico para el servidor";
                    break;

                case ServerUploadType.LauncherImage:
                    Title = "Subir imagen del launcher";
                    TB_Info.Text = "Selecciona una imagen para el launcher";
                    break;
            }
        }

        private async void BT_ElegirArchivo_Click(object sender, RoutedEventArgs e)
        {
            var picker = new FileOpenPicker();
            {
                // In a desktop WinUI app a FileOpenPicker must be tied to a window handle before
                // it opens, and here that is the handle of App.MainAppWindow.
                InitializeWithWindow.Initialize(picker, WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow));
            }

            // Only Icon restricts the picker to .ico, and every other type, LauncherImage
            // included, gets .png, .jpg and .jpeg.
            if (_tipo == ServerUploadType.Icon)
            {
                picker.FileTypeFilter.Add(".ico");
            }
            else
            {
                picker.FileTypeFilter.Add(".png");
                picker.FileTypeFilter.Add(".jpg");
                picker.FileTypeFilter.Add(".jpeg");
            }
           

            StorageFile file = await picker.PickSingleFileAsync();

            // A null result means the picker was cancelled, so the previous path and label stay as
            // they were.
            if (file != null)
            {
                _filePath = file.Path;
                TB_Archivo.Text = Path.GetFileName(_filePath);
            }
        }

        private async void OnPrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            if (string.IsNullOrEmpty(_filePath))
            {
                args.Cancel = true;
                TB_Info.Text = "Debes seleccionar un archivo primero";
                return;
            }

            // The async void handler returns at its first await, so the deferral holds the dialog
            // open until the upload finishes.
            var deferral = args.GetDeferral();
            try
            {
                // An upload type other than Icon or LauncherImage sets AssetSubido to null without
                // calling the API.
                AssetSubido = _tipo switch
                {
                    ServerUploadType.Icon => await _api.SubirIconoServidorAsync(_filePath),
                    ServerUploadType.LauncherImage => await _api.SubirImagenServidorAsync(_filePath),
                    _ => null
                };
            }
            finally
            {
                // Completing in finally releases the dialog even when the upload throws.
                deferral.Complete();
            }
        }
    }
}
