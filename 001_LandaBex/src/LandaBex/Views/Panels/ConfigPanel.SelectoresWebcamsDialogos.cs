/*
 * Handles a settings page: picking a drive to record and scan, picking a default torrent folder,
 * converting a picked image into an avatar preview, listing webcams, and showing dialogs.
 * Windows.Storage pickers must be bound to the main window's handle before they are shown. Dialogs
 * are built against this page's XamlRoot, which WinUI 3 needs in order to display them.
 */
using LandaBex.Models.Devices;
using LandaBex.Services;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;

namespace LandaBex.Views.Panels
{
  /// CrossStyle Launcher - Configuración.
  /// Contiene controles de usuario y de aplicación, así como configuración de cuentas, combinadas en un único panel.
  public sealed partial class ConfigPanel : Page
  {
    #region MyRegion
    /// Botón que abre el dialogo para añadir otra carpeta de Steam Manual, algo asi como las carpetas Steamapps/Common de la librería Steam,
    /// o otras carpetas comunes de juegos de Origin, GoG, Epic Games...
    private async void BTN_ScanPCGames_Click(object sender, RoutedEventArgs e)
    {
      // Clearing first stops repeated clicks from stacking duplicate drive entries.
      CB_Drives.Items.Clear();

      // Only drives reporting IsReady are listed, and each entry is its root path, such as "C:\".
      foreach (var d in DriveInfo.GetDrives().Where(d => d.IsReady))
        CB_Drives.Items.Add(d.RootDirectory.FullName);

      CB_Drives.SelectedIndex = 0;

      // Only the primary button leads on to saving and scanning; any other result leaves
      // everything unchanged.
      var result = await DialogSelectDrive.ShowAsync();
      
      if (result == ContentDialogResult.Primary)
      {
        string selected = CB_Drives.SelectedItem.ToString();

        // The chosen root is recorded first, and then only that single folder is passed to the
        // scan, not every stored folder.
        AppendManualGamesFolder(selected);

        await ScanManualGameFoldersAsync(new string[] { selected });
      }
    }

    // Establecer carpeta por defecto para Torrents creados por el Launcher
    private async void BTN_SetDownloadFolder(object sender, RoutedEventArgs e)
    {
      var folderPicker = new Windows.Storage.Pickers.FolderPicker();
      // A desktop WinUI picker needs an owner window handle before PickSingleFolderAsync can show
      // it.
      var windowHandle = WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow);
      WinRT.Interop.InitializeWithWindow.Initialize(folderPicker, windowHandle);

      var pickedFolder = await folderPicker.PickSingleFolderAsync();

      // A null result means the user cancelled, so the current text stays as it was.
      if (pickedFolder != null)
      {
        TB_TorrentCreateFolder.Text = pickedFolder.Path;
      }
    }

    // Cargar avatar personalizado Alnonia en 100x100
    private async void BTN_AlnoniaPickAvatar_Click(object sender, RoutedEventArgs e)
    {
      // Every failure, including one in conversion or loading, ends in the status text instead of
      // escaping this async void handler.
      try
      {
        var picker = new Windows.Storage.Pickers.FileOpenPicker();
        picker.FileTypeFilter.Add(".png");
        picker.FileTypeFilter.Add(".jpg");
        picker.FileTypeFilter.Add(".jpeg");
        picker.FileTypeFilter.Add(".bmp");
        picker.FileTypeFilter.Add(".webp");

        var windowHandle = WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow);
        WinRT.Interop.InitializeWithWindow.Initialize(picker, windowHandle);

        var pickedFile = await picker.PickSingleFileAsync();
        // Cancelling returns without touching the preview or the status.
        if (pickedFile == null)
          return;

        // CreateDirectory has no effect if the folder already exists, so repeated picks work.
        Directory.CreateDirectory(GetPreparedAlnoniaThemeFolder());

        string outputPath = GetPreparedAlnoniaCustomAvatarPath();
        // The output path is fixed, so each new pick overwrites the previous avatar file.
        SaveImage100x100Jpeg(pickedFile.Path, outputPath);

        // The preview loads the saved output, so it shows the converted image rather than the
        // original file.
        var bitmap = await LoadBitmapImageFromFileAsync(outputPath);
        if (bitmap != null)
        {
          IMG_AlnoniaAvatarPreview.Source = bitmap;
        }

        TB_AlnoniaUiStatus.Text = $"Avatar personalizado preparado en 100x100 JPG: {outputPath}";
      }
      catch (Exception ex)
      {
        TB_AlnoniaUiStatus.Text = $"No se pudo preparar el avatar personalizado: {ex.Message}";
      }
    }

    /// Busca las webcams disponibles en el sistema.
    private async void CargarWebcams()
    {
      // The list is rebuilt on each call, with the "default" entry always first.
      var lista = new List<VoipDeviceItem>();

      // Entrada especial "Default" sin id real
      lista.Add(new VoipDeviceItem { Id = "default", Name = "Usar webcam por defecto" });

      // Buscar dispositivos reales
      var colResult = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(
          Windows.Devices.Enumeration.DeviceClass.VideoCapture);

      // Each VideoCapture device adds its system id and display name.
      foreach (var device in colResult)
      {
        lista.Add(new VoipDeviceItem
        {
          Id = device.Id,
          Name = device.Name
        });
      }

      CB_OutputWebCam.DisplayMemberPath = "Name";
      CB_OutputWebCam.SelectedValuePath = "Id";
      // Items display by Name and SelectedValue yields Id, for example "default" for the first
      // entry. Restoring runs after ItemsSource is set, so a stored Id can match an item.
      CB_OutputWebCam.ItemsSource = lista;

      // restaurar selección guardada si existe
      RestaurarSeleccion(CB_OutputWebCam);
    }

    #endregion

    #region Dialogos

    private async Task ContentDialogAsync(string msg)
    {
      Microsoft.UI.Xaml.Controls.ContentDialog ErrorDialog = new ContentDialog
      {
        Title = "Steam Cache",
        Content = msg,
        CloseButtonText = "Ok",
        XamlRoot = this.XamlRoot
      };
      // The call waits until the dialog closes; the result is not used.
      var dialog = await ErrorDialog.ShowAsync();
    }
    #endregion

    #region Avatar Selection
    // Convertir bytes en BitmapImage para el preview de Tallara sin exigir método específico
    private static async Task<BitmapImage> LoadBitmapImageFromBytesAsync(byte[] bytes)
    {
      var image = new BitmapImage();

      using (var stream = new InMemoryRandomAccessStream())
      {
        // Writing leaves the stream position at the end.
        await stream.WriteAsync(bytes.AsBuffer());
        // The stream is rewound to 0 so that SetSourceAsync reads from the start of the bytes.
        stream.Seek(0);
        // Decoding is awaited inside the using block, so the stream is disposed only after the
        // image has read it.
        await image.SetSourceAsync(stream);
      }

      return image;
    }

    /// Muestra un mensaje de error en un cuadro de diálogo.
    private async Task MostrarError(string msg)
    {
      // Same shape as ContentDialogAsync, but titled "Error" with the close button "Cerrar".
      Microsoft.UI.Xaml.Controls.ContentDialog ErrorDialog = new ContentDialog
      {
        Title = "Error",
        Content = msg,
        CloseButtonText = "Cerrar",
        XamlRoot = this.XamlRoot
      };
      var dialog = await ErrorDialog.ShowAsync();
    }
    #endregion
  }
}
