/*
 * Tracks one torrent download for binding: identity, parent and type tags, image URL, torrent file
 * path, live statistics and the MonoTorrent manager. State and Progress drive IsCompleted,
 * AccionLabel and AccionColor, and their setters raise events for those derived values. NotifyUI
 * forces a broad refresh. State, Progress, TimeRemaining, EstadoDescripcion, DownloadSpeed,
 * Category and AccionEnabled skip events when the value hasn't changed. Manager and Image are
 * excluded from System.Text.Json serialization, so the remaining plain data can be persisted.
 */
namespace LandaBex.Models;

using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using MonoTorrent.Client;

using System.Text.Json.Serialization;
using System.ComponentModel;
using System;

public class TorrentDownload : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? name = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));


    public string Title { get; set; } = "";
    public string Id { get; set; }
    public bool NotificadoCompletado { get; set; }
    public string Tipo { get; set; }          // "juego", "peli", etc.
    public string? ArchivoPadreId { get; set; }

    public string ImageUrl { get; set; } = "";


    [JsonIgnore]
    public BitmapImage? Image
    {
        // A new BitmapImage is built on every read. A blank URL, or one the Uri constructor
        // rejects, returns null instead of throwing.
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


    public string TorrentFilePath { get; set; } = "";

    private TorrentState _state;
    public TorrentState State
    {
        get => _state;
        set
        {
            // Returning early means assigning the current state raises no events.
            if (_state == value)
                return;

            _state = value;
            OnPropertyChanged(nameof(State));
            OnPropertyChanged(nameof(IsCompleted));

            OnPropertyChanged(nameof(AccionLabel));
            OnPropertyChanged(nameof(AccionColor));
        }
    }

    private double _progress = 0;

    public double Progress
    {
        get => _progress;
        // Changes smaller than 0.001 are dropped without storing. For example, 42.0 followed by
        // 42.0005 leaves 42.0. Progress is on a 0–100 scale, as IsCompleted's 99.9 threshold
        // shows.
        set
        {
            // 🔥 Evitar actualizaciones innecesarias
            if (Math.Abs(_progress - value) < 0.001)
                return;

            _progress = value;

            OnPropertyChanged(nameof(Progress));
            OnPropertyChanged(nameof(IsCompleted));

            // 🔥 Mantienen sincronizado el color y el texto del botón
            OnPropertyChanged(nameof(AccionLabel));
            OnPropertyChanged(nameof(AccionColor));
        }
    }


    /// <summary>Fuerza el refresco de todas las propiedades visuales (Progress y State).</summary>
    public void NotifyUI()
    {
        // Raises events whether or not anything changed. IsCompleted, EstadoDescripcion,
        // DownloadSpeed, Category and AccionEnabled are not included.
        OnPropertyChanged(nameof(State));
        OnPropertyChanged(nameof(Progress));
        OnPropertyChanged(nameof(TimeRemaining));
        OnPropertyChanged(nameof(Seeds));
        OnPropertyChanged(nameof(Peers));
        OnPropertyChanged(nameof(AccionLabel));
        OnPropertyChanged(nameof(AccionColor));
    }

    private string _timeRemaining = "--:--:--";
    public string TimeRemaining
    {
        get => _timeRemaining;
        set
        {
            if (_timeRemaining == value)
                return;

            _timeRemaining = value;

            // ✅ Forzar refresco del color del botón
            OnPropertyChanged(nameof(AccionColor));
            OnPropertyChanged(nameof(TimeRemaining));
        }
    }

    private string _estadoDescripcion = "Sin iniciar";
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

    private string _downloadSpeed = "0 KB/s";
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

    private string _category = "";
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

    private int _seeds;
    public int Seeds
    {
        get => _seeds;
        set
        {
            // Seeds and Peers have no equality check, so every assignment raises an event.
            _seeds = value;
            OnPropertyChanged(nameof(Seeds));
        }
    }

    private int _peers;
    public int Peers
    {
        get => _peers;
        set
        {
            _peers = value;
            OnPropertyChanged(nameof(Peers));
        }
    }

    private bool _accionEnabled = true;
    public bool AccionEnabled
    {
        get => _accionEnabled;
        set { if (_accionEnabled != value) { _accionEnabled = value; OnPropertyChanged(nameof(AccionEnabled)); } }
    }

    public string AccionLabel
    {
        get
        {
            // The checks run in order and the first match wins. A completed download shows "Ver
            // carpeta" even while Downloading. With Progress 40, Stopping gives "Parando....
            // Espere" and any other non-downloading state gives "Seguir descargando". Progress 0
            // while not downloading gives "Descargar".
            if (IsCompleted)
                return "Ver carpeta";

            if (State == TorrentState.Downloading)
                return "Parar";

            if (Progress > 0 && Progress < 100 && State == TorrentState.Stopping)
                return "Parando.... Espere";

            if (Progress > 0 && Progress < 100)
                return "Seguir descargando";


            return "Descargar";
        }
    }

    public SolidColorBrush AccionColor
    {
        // This follows the same order as AccionLabel but has no Stopping case, so a partial
        // download that is stopping is DarkOrange. A new brush is created on every read.
        get
        {
            // 🟢 Completado
            if (IsCompleted)
                return new SolidColorBrush(Microsoft.UI.Colors.ForestGreen);

            // 🔵 Descargando
            if (State == TorrentState.Downloading)
                return new SolidColorBrush(Microsoft.UI.Colors.SteelBlue);

            // 🟠 Descarga parada
            if (Progress > 0 && Progress < 100)
                return new SolidColorBrush(Microsoft.UI.Colors.DarkOrange);

            // ⚪ Nunca iniciado (descargar)
            return new SolidColorBrush(Microsoft.UI.ColorHelper.FromArgb(255, 48, 48, 48));
        }
    }


    /// <summary>
    /// Either condition is enough. Progress 99.95 counts as completed even while State is still
    /// Downloading.
    /// </summary>
    public bool IsCompleted => State == TorrentState.Seeding || Progress >= 99.9;

    /// <summary>
    /// Runtime-only handle to the MonoTorrent engine entry; it is not saved.
    /// </summary>
    [JsonIgnore]
    public TorrentManager? Manager { get; set; }
}
