/*
 * Shows an outside-provider account's name, e-mail and optional picture, and only lets the primary
 * button close the dialog for a gamertag the backend reports as unused. The picture button loads a
 * PNG or JPEG file. That file replaces the displayed image and is also kept as Base64. The caller
 * reads GamerTag, UsarImagenGoogle and ImagenSeleccionadaBase64 once ShowAsync returns. The
 * primary-click handler holds a deferral so the asynchronous gamertag check finishes before the
 * dialog decides whether to close.
 */
using LandaBex.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.IO;
using System.Net.Http;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;

namespace WinIU3_Dalletro_Launcher.Views.Dialogs
{
    public sealed partial class GoogleConfirmDialog : ContentDialog
    {
        /// <summary>
        /// Supplies the window handle for the file picker, which in a desktop WinUI 3 app must be
        /// tied to an owner window before it can be shown.
        /// </summary>
        private readonly Window _parentWindow;

        public GoogleConfirmDialog(string nombre, string email, BitmapImage imagen = null, Window parentWindow = null, string providerName = "Google")
        {
            InitializeComponent();

            _parentWindow = parentWindow ?? Window.Current;

            base.Title = "Confirmar cuenta de " + providerName;
            CheckBoxUsarImagenGoogle.Content = "Usar imagen de " + providerName;
            UserName.Text = nombre;
            UserEmail.Text = email;
            // Without a provider picture the Image has no source, so the 64x64 box stays empty
            // until a file is picked.
            if (imagen != null)
                UserImage.Source = imagen;
        }
        public string GamerTag => InputGamerTag.Text?.Trim() ?? string.Empty;

        public bool UsarImagenGoogle => CheckBoxUsarImagenGoogle.IsChecked == true;

        /// <summary>
        /// Stays empty until a file is picked; cancelling the picker leaves it unchanged.
        /// </summary>
        public string ImagenSeleccionadaBase64 { get; private set; } = string.Empty;

        private async void BtnCambiarImagen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var picker = new FileOpenPicker();
                var hwnd = WindowNative.GetWindowHandle(_parentWindow);
                InitializeWithWindow.Initialize(picker, hwnd);
                picker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
                picker.FileTypeFilter.Add(".png");
                picker.FileTypeFilter.Add(".jpg");
                picker.FileTypeFilter.Add(".jpeg");

                // Null when the user cancels, in which case neither the preview nor the Base64
                // value changes.
                var file = await picker.PickSingleFileAsync();
                if (file != null)
                {
                    using (IRandomAccessStream stream = await file.OpenAsync(FileAccessMode.Read))
                    {
                        var bitmap = new BitmapImage();
                        await bitmap.SetSourceAsync(stream);
                        UserImage.Source = bitmap;
                    }

                    // Convertir a Base64
                    using var memoryStream = new MemoryStream();
                    // The file is opened a second time because the first stream was consumed by
                    // the bitmap decode; the raw file bytes are encoded, not the decoded image.
                    using var streamData = await file.OpenStreamForReadAsync();
                    await streamData.CopyToAsync(memoryStream);
                    ImagenSeleccionadaBase64 = Convert.ToBase64String(memoryStream.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Any failure from picking, decoding or reading is reported with its message in
                // this dialog's error text, since only one ContentDialog can be open at a time.
                TB_Error.Text = "Error al cargar imagen: " + ex.Message;
                TB_Error.Visibility = Visibility.Visible;
            }
        }
        private async void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // The deferral keeps the dialog open during the awaited API call. Without it, the
            // dialog would close at the first await, before Cancel could be set.
            var deferral = args.GetDeferral();
            try
            {
                System.Diagnostics.Debug.WriteLine("VALIDANDO GAMERTAG");
                // Trimmed the same way as GamerTag, so "  Foo " is checked as "Foo" and returned
                // as "Foo".
                var gamertag = InputGamerTag.Text?.Trim() ?? "";

                if (string.IsNullOrWhiteSpace(gamertag))
                {
                    TB_Error.Text = "❌ Debes introducir un gamertag.";
                    TB_Error.Visibility = Visibility.Visible;
                    // Cancel keeps the dialog open so the user can correct the tag.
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

                // Reaching here leaves Cancel false, so the dialog closes with the Primary result.
                TB_Error.Visibility = Visibility.Collapsed;
            }
            finally
            {
                // Runs on every path, including the early returns and exceptions from the API
                // call, so the dialog never stays waiting.
                deferral.Complete();
            }
        }
    }
}
