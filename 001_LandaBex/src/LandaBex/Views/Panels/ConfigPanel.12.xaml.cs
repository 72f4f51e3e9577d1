/*
 * Code-behind for a settings page that shows one section panel at a time, chosen from a list of
 * tagged items. The constructor preselects the profile entry, loads saved launcher settings into
 * the controls, and refreshes the Steam path state. It then starts two loads without awaiting
 * them: the user profile and a short info text downloaded from a fixed URL. Last, it fills the
 * VoIP device list. The selection handler passes the chosen item's tag to ShowSection, which shows
 * the matching panel.
 */
using InutilDock;
using InutilDock.Models;
using LandaBex.BBDD.Repositories.Repos.Generals;
using LandaBex.Domain.Account.AccountServices.Diagnostics;
using LandaBex.Domain.Account.AccountServices.Log;
using LandaBex.Domain.EpicGames.EpicGameScanner;
using LandaBex.Domain.LossOfTrackingReparation.LossOfTrackingReparation;
using LandaBex.Domain.Notification.NotificationService.Service;
using LandaBex.Domain.PCGames.PCGameDetection;
using LandaBex.Domain.PCGames.PCGamesCleanerService;
using LandaBex.Domain.PCGames.PCGamesCleanerService.IService;
using LandaBex.Domain.PCGames.PCGamesScannerService;
using LandaBex.Domain.PCGames.PCGameThumbnailHelper;
using LandaBex.Domain.Users.UserServices;
using LandaBex.Models;
using LandaBex.Utils;
using LandaBex.Utils.Dialogs.DialogsManager;
using LandaBex.Utils.Dialogs.DialogsService;
using LandaBex.Utils.Voip.VoipConfigService;
using Microsoft.UI;
using Microsoft.UI.Content;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using NAudio.CoreAudioApi;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using WinRT.Interop;
using WinUIEx;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : Page
    {
        private LauncherSettings _settings;
        private List<PCGameDetected> _detectedPCGames = new();
        private Domain.Users.UserInfoDto _usuarioInfo;

        private string _avatarBase64 = null;

        private string _originalNombre;
        private string _originalEmail;
        private string _originalGamertag;
        private string _originalTelefono;
        private string _originalCiudad;
        private string _originalProvincia;
        private string _originalPais;
        private string _originalAvatarBase64;

        private bool _dockPanelIsLoaded = false;
        ObservableCollection<TorrentGenerationItem> _torrentTasks = new ObservableCollection<TorrentGenerationItem>();

        public ConfigPanel()
        {
            this.InitializeComponent();

            // If no item has the tag "Perfil", FirstOrDefault returns null and the list starts
            // with nothing selected.
            LB_Sections.SelectedItem = LB_Sections.Items.OfType<ListBoxItem>()
                .FirstOrDefault(i => (string)i.Tag == "Perfil");

            // This is set before the saved settings are applied, so it only holds until
            // ApplySettingsToUI runs.
            CB_CloseBehavior.SelectedIndex = 2;

            _settings = LauncherSettings.Load();
            ApplySettingsToUI();

            UpdateSteamPathState();

            // Both tasks are discarded, so the constructor returns before either finishes.
            // CargarInfoOnlineAsync catches its own exceptions and shows them in the UI.
            _ = CargarPerfilUsuarioAsync();
            _ = CargarInfoOnlineAsync();

            CargarDispositivosVoip();
        }

        /// <summary>
        /// Downloads a text file and shows it trimmed in TxT_Info. On any failure, such as a
        /// network error or the 10-second timeout, it shows the exception message instead.
        /// </summary>
        public async Task CargarInfoOnlineAsync()
        {
            try
            {
                // A new client is created on each call and disposed when the method exits.
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(10);

                string url = "https://launcher-news.example/files/LattestInfo.txt";

                string contenido = await client.GetStringAsync(url);

                // Called from the UI thread, the await resumes there, so the text box can be set
                // directly.
                TxT_Info.Text = contenido.Trim();
            }
            catch (Exception ex)
            {
                TxT_Info.Text =
                    "No se pudo cargar la información (" + ex.Message + ")";
            }
        }


        /// <summary>
        /// Does nothing when the selection is cleared or the item's tag is not a string, so the
        /// panel shown before stays visible.
        /// </summary>
        private void LB_Sections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LB_Sections.SelectedItem is ListBoxItem item
                && item.Tag is string tag)
            {
                ShowSection(tag);
            }
        }

        /// <summary>
        /// Shows one panel, chosen by exact, case-sensitive tag match, and collapses the other
        /// eight. A tag that matches none, such as "voip", collapses all nine panels.
        /// </summary>
        private void ShowSection(string tag)
        {
            // ——— Panel_VistaInicial ———
            Panel_VistaInicial.Visibility = tag == "Vista Inicial"
                ? Visibility.Visible
                : Visibility.Collapsed;

            // ——— Panel_General ———
            Panel_General.Visibility = tag == "General"
                ? Visibility.Visible
                : Visibility.Collapsed;

            // ——— Panel_VoIP ———
            Panel_Voip.Visibility = tag == "Voip"
                ? Visibility.Visible
                : Visibility.Collapsed;

            // ——— Panel_Steam ———
            Panel_Steam.Visibility = tag == "Steam"
                ? Visibility.Visible
                : Visibility.Collapsed;

            // ——— Panel_Epic ———
            Panel_Epic.Visibility = tag == "Epic"
                ? Visibility.Visible
                : Visibility.Collapsed;

            // ——— Panel_PCGames ———
            Panel_PCGames.Visibility = tag == "PCGames"
                ? Visibility.Visible
                : Visibility.Collapsed;

            // ——— Panel_Torrent ———
            Panel_Torrent.Visibility = tag == "Torrent"
                ? Visibility.Visible
                : Visibility.Collapsed;

            // ——— Panel_Perfil ———
            Panel_Perfil.Visibility = tag == "Perfil"
                ? Visibility.Visible
                : Visibility.Collapsed;

            // ——— Panel_InutilDock ———
            Panel_InutilDock.Visibility = tag == "InutilDock"
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
    }
}
