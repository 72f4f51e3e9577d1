/*
 * Scans a chosen drive for installed PC games, lets the user pick a folder for torrent creation,
 * fills a webcam list and shows simple message dialogs. The drive scan fills CB_Drives, waits on
 * DialogSelectDrive, then passes the chosen root to GameScannerHelper and turns each detected game
 * into a PCGameDetected shown in IR_PCGamesResults. _detectedPCGames is panel state replaced on
 * each confirmed scan. The dialog helpers attach to this panel's XamlRoot, so they must run while
 * the panel is in the visual tree.
 */
using CommunityToolkit.WinUI;
using LandaBex.Helpers;
using LandaBex.Helpers.Settings;
using LandaBex.Helpers.Settings.JuegosLauncher;
using LandaBex.Models;
using LandaBex.Models.Devices;
using LandaBex.Models.GamePatch;
using LandaBex.Runners;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using MonoTorrent;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Capture;
using Windows.Media.Devices;
using Windows.Networking;
using Windows.Storage.Pickers;
using LandaBex.Models.Game.Epic;

namespace LandaBex.Views.Panels;

public sealed partial class ConfigPanel
{
    private async void EscanearYMostrarAsync()
    {
        // Obtener discos lógicos
        CB_Drives.Items.Clear();
        // Only ready drives are listed, so an empty card reader or unmounted drive never appears
        // as a choice.
        var drives = System.IO.DriveInfo.GetDrives()
            .Where(d => d.IsReady);

        foreach (var drive in drives)
        {
            CB_Drives.Items.Add(drive.RootDirectory.FullName);
        }

        CB_Drives.SelectedIndex = 0;

        // Mostrar diálogo
        var dialogResult = await DialogSelectDrive.ShowAsync();

        if (dialogResult == ContentDialogResult.Primary)
        {
            // The selected item is a root path such as "C:\"; it is copied into the text box, and
            // the text box value is what gets scanned.
            string selectedPath = CB_Drives.SelectedItem.ToString();
            TB_ManualGamesFolder.Text = selectedPath;

            string rutaEscanear = TB_ManualGamesFolder.Text;

            // Covers a drive that stopped being available between listing and confirmation; the
            // scan is abandoned before the progress panel is shown.
            if (!Directory.Exists(rutaEscanear))
            {
                TB_ScanStatus.Text = "❌ Ruta no válida";
                return;
            }

            ScanProgressPanel.Visibility = Visibility.Visible;
            TB_ScanStatus.Text = "Buscando juegos...";

            // Awaiting the short delay yields to the UI thread so the progress panel and status
            // text render before the scan starts.
            await Task.Delay(100);

            // A new list per scan keeps results from an earlier drive from piling up with the new
            // ones.
            _detectedPCGames = new List<PCGameDetected>();

            GameScannerResult resultado = await GameScannerHelper.EscanearRutaAsync(rutaEscanear);

            foreach (var juego in resultado.JuegosDetectados)
            {
                var juegoIndividual = new JuegoIndividual
                {
                    Nombre = juego.Nombre,
                    RutaEjecutable = juego.Executable,
                    IconPath = juego.Executable
                };

                string iconPath = PCGameHelper.GuardarIconoJuego(juegoIndividual);

                // The icon is read from the game's executable and the size comes from the
                // scanner's folder size.
                _detectedPCGames.Add(new PCGameDetected
                {
                    Nombre = juego.Nombre,
                    RutaEjecutable = juego.Executable,
                    Icono = IconoDesdeExe(juego.Executable),
                    Tamano = juego.TamanoCarpeta
                });
            }
            UpdateAddButtonState();
            // The list is assigned only after it is filled, because a plain List does not notify
            // the control of later additions.
            IR_PCGamesResults.ItemsSource = _detectedPCGames;

            TB_ScanStatus.Text = $"Encontrados {_detectedPCGames.Count} juegos";
            ScanProgressPanel.Visibility = Visibility.Collapsed;
        }
    }

    private async void GridSelectGamePath_Click(object sender, RoutedEventArgs e)
    {
        var folderPicker = new FolderPicker();
        // A desktop WinUI picker needs the main window's handle before it can be shown.
        var hwnd = WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow);
        WinRT.Interop.InitializeWithWindow.Initialize(folderPicker, hwnd);

        var folder = await folderPicker.PickSingleFolderAsync();
        // A null folder means the user cancelled, so the previous path stays in the text box.
        if (folder != null)
            TB_TorrentCreateFolder.Text = folder.Path;
    }



    private async void PopulateVoipDevicesAsync()
    {
        // The "default" entry is added first, so index 0 always means the system default webcam.
        var items = new List<VoipDeviceItem>();

        // 1) Opción por defecto
        items.Add(new VoipDeviceItem
        {
            Id = "default", // valor especial
            Name = "Usar webcam por defecto",
        });

        // 2) dispositivos físicos
        var allVideo = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);
        foreach (var dev in allVideo)
        {
            items.Add(new VoipDeviceItem
            {
                Id = dev.Id,
                Name = dev.Name
            });
        }

        // The box shows Name while SelectedValue yields Id, e.g. "default" or a device id string.
        CB_OutputWebCam.DisplayMemberPath = nameof(VoipDeviceItem.Name);
        CB_OutputWebCam.SelectedValuePath = nameof(VoipDeviceItem.Id);
        CB_OutputWebCam.ItemsSource = items;
        // The earlier choice is restored only after ItemsSource is set, so the items exist to
        // match against.
        RestaurarSeleccion(CB_OutputWebCam);
    }
    /// <summary>
    /// This dialog and the two below differ only in title and close button text.
    /// </summary>
    private async Task ShowSteamTrackerDownloaded(string msg)
    {
        ContentDialog dialog = new()
        {
            Title = "Steam Cache",
            Content = msg,
            CloseButtonText = "Ok",
            XamlRoot = this.XamlRoot
        };

        await dialog.ShowAsync();
    }
    private async Task ShowError(string msg)
    {
        ContentDialog dialog = new()
        {
            Title = "Error",
            Content = msg,
            CloseButtonText = "Cerrar",
            XamlRoot = this.XamlRoot
        };

        await dialog.ShowAsync();
    }
    private async Task ShowMessage(string msg)
    {
        ContentDialog dialog = new()
        {
            Title = "Información",
            Content = msg,
            CloseButtonText = "OK",
            XamlRoot = this.XamlRoot
        };

        await dialog.ShowAsync();
    }
}
