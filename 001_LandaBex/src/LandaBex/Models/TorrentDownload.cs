/*
 * Holds one torrent download for the launcher's list and exposes bindable state for it. Saved
 * fields such as Id, Title, ImageUrl and MagnetUri sit beside runtime-only values that are marked
 * JsonIgnore, like the MonoTorrent Manager and the generated Image. Callers push State, Progress,
 * Seeds, Peers and the text fields in through the setters. Those setters raise PropertyChanged for
 * their own property and for the computed IsCompleted, AccionLabel and AccionColor, so the action
 * button re-renders without being set directly. NotifyUI re-raises the runtime values in one call.
 */
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using MonoTorrent;
using MonoTorrent.Client;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Microsoft.UI;

namespace LandaBex.Models
{

    public class TorrentDownload : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the runtime values. Most setters compare against these and return
        /// early, so an assignment of an unchanged value raises no event.
        /// </summary>
        private TorrentState _state;
        private double _progress;
        private int _seeds;
        private int _peers;
        public string Id { get; set; } = "";
        public string Title { get; set; } = "";
        public string ImageUrl { get; set; } = "";
        public string TorrentFilePath { get; set; } = "";
        public string MagnetUri { get; set; } = "";
        public bool NotificadoCompletado { get; set; }
        private string _timeRemaining = "--:--:--";
        private string _estadoDescripcion = "Sin iniciar";
        private string _downloadSpeed = "0 KB/s";
        private string _category = "";
        public string Tipo { get; set; }
        public string ArchivoPadreId { get; set; }






        public string TimeRemaining
        {
            get => _timeRemaining;
            set
            {
                if (_timeRemaining == value) return;

                _timeRemaining = value;
                OnPropertyChanged(nameof(AccionColor));
                OnPropertyChanged(nameof(TimeRemaining));
            }
        }

        public string EstadoDescripcion
        {
            get => _estadoDescripcion;
            set
            {
                if (_estadoDescripcion == value) return;

                _estadoDescripcion = value;
                OnPropertyChanged(nameof(EstadoDescripcion));
            }
        }

        public string DownloadSpeed
        {
            get => _downloadSpeed;
            set
            {
                if (_downloadSpeed == value) return;

                _downloadSpeed = value;
                OnPropertyChanged(nameof(DownloadSpeed));
            }
        }

        public string Category
        {
            get => _category;
            set
            {
                if (_category == value) return;

                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        // ======================
        // Generado, no BD
        // ======================
        [JsonIgnore]
        public BitmapImage? Image
        {
            // A new BitmapImage is built on every read and nothing is cached. A blank ImageUrl
            // gives null, and so does any value the Uri constructor rejects, such as a relative
            // path, because the exception is swallowed.
            get
            {
                if (string.IsNullOrWhiteSpace(ImageUrl))
                    return null;

                try
                {
                    return new BitmapImage(new Uri(ImageUrl));
                }
                catch
                {
                    return null;
                }
            }
        }

        // ======================
        // Runtime (no se guardan)
        // ======================
        [JsonIgnore]
        public TorrentManager? Manager { get; set; }

        /// <summary>
        /// IsCompleted, AccionLabel and AccionColor are all computed from State, so they are raised
        /// here as well as State itself.
        /// </summary>
        public TorrentState State
        {
            get => _state;
            set
            {
                if (_state == value) return;

                _state = value;

                OnPropertyChanged();
                OnPropertyChanged(nameof(IsCompleted));
                OnPropertyChanged(nameof(AccionLabel));
                OnPropertyChanged(nameof(AccionColor));
            }
        }

        public double Progress
        {
            get => _progress;
            set
            {
                // Changes smaller than 0.001 are ignored to avoid flooding the UI with events. For
                // example, going from 50.0 to 50.0005 raises nothing, while going to 50.01 stores
                // the value and raises four events.
                if (Math.Abs(_progress - value) < 0.001)
                    return;

                _progress = value;

                OnPropertyChanged();

                OnPropertyChanged(nameof(IsCompleted));

                OnPropertyChanged(nameof(AccionLabel));
                OnPropertyChanged(nameof(AccionColor));
            }
        }
        /// <summary>
        /// Re-raises State, Progress, TimeRemaining, Seeds, Peers and the button properties without
        /// changing any value. DownloadSpeed, EstadoDescripcion and Category are not included, so
        /// those still need their own setters to refresh.
        /// </summary>
        public void NotifyUI()
        {
            OnPropertyChanged(nameof(State));
            OnPropertyChanged(nameof(Progress));
            OnPropertyChanged(nameof(TimeRemaining));
            OnPropertyChanged(nameof(Seeds));
            OnPropertyChanged(nameof(Peers));

            OnPropertyChanged(nameof(AccionLabel));
            OnPropertyChanged(nameof(AccionColor));
        }
        /// <summary>
        /// Unlike the other setters, Seeds and Peers have no equality check, so every assignment
        /// raises PropertyChanged even when the count is the same.
        /// </summary>
        public int Seeds
        {
            get => _seeds;
            set
            {
                _seeds = value;
                OnPropertyChanged();
            }
        }

        public int Peers
        {
            get => _peers;
            set
            {
                _peers = value;
                OnPropertyChanged();
            }
        }

        // ======================
        // UI / Estado calculado
        // ======================
        private bool _accionEnabled = true;
        public bool AccionEnabled
        {
            get => _accionEnabled;
            set
            {
                if (_accionEnabled == value) return;
                _accionEnabled = value;
                OnPropertyChanged(nameof(AccionEnabled));
            }
        }


        /// <summary>
        /// The checks run in order and the first match wins. At Progress 40 with State Stopping,
        /// the torrent is neither completed nor active, so the label is "Parando.... Espere". At 40
        /// with any other inactive state it is "Seguir descargando", and at 0 it is "Descargar".
        /// </summary>
        public string AccionLabel
    {
        get
        {
            if (IsCompleted)
                return "Ver carpeta";

            if (IsActiveTorrentState(State))
                return "Parar";

            // 🔥 NUEVO: detectar proceso de stop en curso 🔥
            if (Progress > 0 && Progress < 100 && State == TorrentState.Stopping)
                return "Parando.... Espere";

            if (Progress > 0 && Progress < 100)
                return "Seguir descargando";

            return "Descargar";
        }
    }


        /// <summary>
        /// Follows the same order as AccionLabel but has no Stopping case, so a torrent stopping at
        /// 40% shows DarkOrange. A fresh brush is created on every read.
        /// </summary>
        public SolidColorBrush AccionColor
        {
            get
            {
                if (IsCompleted)
                    return new SolidColorBrush(Colors.ForestGreen);

                if (IsActiveTorrentState(State))
                    return new SolidColorBrush(Colors.SteelBlue);

                if (Progress > 0 && Progress < 100)
                    return new SolidColorBrush(Colors.DarkOrange);

                return new SolidColorBrush(ColorHelper.FromArgb(255, 48, 48, 48));
            }
        }

        /// <summary>
        /// Seeding counts as completed at any progress. Otherwise 99.9 is enough, so 99.95 reads as
        /// completed even though it is below 100.
        /// </summary>
        public bool IsCompleted =>
    State == TorrentState.Seeding ||
    Progress >= 99.9;

        /// <summary>
        /// Any state not listed here, Stopping included, falls through to the progress-based
        /// branches of AccionLabel and AccionColor.
        /// </summary>
        private static bool IsActiveTorrentState(TorrentState state)
        {
            return state == TorrentState.Downloading
                || state == TorrentState.Hashing
                || state == TorrentState.Starting
                || state == TorrentState.Metadata
                || state == TorrentState.FetchingHashes;
        }

        // ======================
        // Notificaciones
        // ======================
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given, which
        /// is why the State, Progress, Seeds and Peers setters can call it bare.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? name = null)
        {
            PropertyChanged?.Invoke(
                this,
                new PropertyChangedEventArgs(name)
            );
        }




    }
}
