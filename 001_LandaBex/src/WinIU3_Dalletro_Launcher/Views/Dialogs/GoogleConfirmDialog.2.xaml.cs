/*
 * Confirms a Google sign-in by showing the account's name, email and optional picture, and
 * collects a gamertag and an optional replacement image. Picking an image previews it and also
 * keeps the file's raw bytes as base64, which the caller reads after the dialog closes. The
 * primary button keeps the dialog open while it checks that the gamertag is non-empty and not
 * already taken through the user API. If either check fails, it shows an error and cancels the
 * close.
 */
using LandaBex.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace WinIU3_Dalletro_Launcher.Views.Dialogs
{
    public sealed partial class GoogleConfirmDialog : ContentDialog
    {
        private readonly Window _parentWindow;
        /// <summary>
        /// Trimmed, and empty when the text box has none, matching how the primary-button check
        /// reads the same box.
        /// </summary>
        public string GamerTag => InputGamerTag.Text?.Trim() ?? string.Empty;
        public bool UsarImagenGoogle => CheckBoxUsarImagenGoogle.IsChecked ?? false;

        public string ImagenSeleccionadaBase64 { get; private set; } = string.Empty;
        public GoogleConfirmDialog(string nombre, string email, BitmapImage? imagen = null, Window? parentWindow = null)
        {
            InitializeComponent();

            // The handle of this window is later used to initialize the file picker, because a
            // desktop picker needs an owning window.
            _parentWindow = parentWindow ?? Window.Current; // Usamos la ventana actual o la por defecto


            UserName.Text = nombre;
            UserEmail.Text = email;

            // Without an image, whatever source the markup defines stays in place.
            if (imagen != null)
            {
                UserImage.Source = imagen;
            }
        }
        private async void BtnCambiarImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var picker = new FileOpenPicker();

                // ✅ Obtener el handle de la ventana principal o la ventana actual
                var hwnd = WindowNative.GetWindowHandle(_parentWindow);


                // ✅ Inicializar el FileOpenPicker con la ventana principal
                InitializeWithWindow.Initialize(picker, hwnd);

                picker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
                picker.FileTypeFilter.Add(".png");
                picker.FileTypeFilter.Add(".jpg");
                picker.FileTypeFilter.Add(".jpeg");

                // Null when the user cancels, which leaves both the preview and the stored base64
                // unchanged.
                var file = await picker.PickSingleFileAsync();
                if (file is not null)
                {
                    using var stream = await file.OpenAsync(Windows.Storage.FileAccessMode.Read);

                    var bitmapImage = new BitmapImage();
                    await bitmapImage.SetSourceAsync(stream);

                    UserImage.Source = bitmapImage;
                    // A separate stream reads the file bytes unchanged, so the base64 holds the
                    // original file format rather than a re-encoded image.
                    using var ms = new MemoryStream();
                    using var fileStream = await file.OpenStreamForReadAsync();
                    await fileStream.CopyToAsync(ms);
                    ImagenSeleccionadaBase64 = Convert.ToBase64String(ms.ToArray());




                }
            }
            catch (Exception ex)
            {
                // Failures while picking or reading are shown in the dialog's error text instead
                // of escaping this async void handler.
                TB_Error.Text = "Error al cargar imagen: " + ex.Message;
                TB_Error.Visibility = Visibility.Visible;
            }
        }

        private async void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // The deferral keeps the dialog from closing before the awaited server check finishes,
            // so setting Cancel afterwards still takes effect.
            var deferral = args.GetDeferral(); // ✅ Aplaza el cierre del diálogo
            try
            {
                Debug.WriteLine("VALIDANDO GAMERTAG");
                string gamertag = InputGamerTag.Text?.Trim() ?? "";

                if (string.IsNullOrWhiteSpace(gamertag))
                {
                    TB_Error.Text = "❌ Debes introducir un gamertag.";
                    TB_Error.Visibility = Visibility.Visible;
                    args.Cancel = true;
                    return;
                }

                var api = new UsuarioApiClient(new HttpClient());
                bool existe = await api.ExisteGamertagAsync(gamertag);

                if (existe)
                {
                    TB_Error.Text = "❌ Ese gamertag ya está en uso. Elige otro.";
                    TB_Error.Visibility = Visibility.Visible;
                    args.Cancel = true;
                    return;
                }

                // Clears any earlier error; with Cancel left false, completing the deferral lets
                // the dialog close.
                TB_Error.Visibility = Visibility.Collapsed;
                // ✅ Si todo está bien, dejamos que el diálogo se cierre
            }
            finally
            {
                // Runs on every path, including the early returns, so the dialog is never left
                // waiting.
                deferral.Complete(); // ✅ Libera el diálogo
            }
        }
    }
}
