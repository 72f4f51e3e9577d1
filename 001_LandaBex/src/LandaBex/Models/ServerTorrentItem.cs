/*
 * Backs one torrent card from the server listing: raw metadata fields, derived display strings and
 * the state of the download or options button. IsProcessing, IsDownloading and Variants are the
 * only inputs that notify, and each setter raises changes for the computed properties that read
 * it, so the button text, font size and enabled state refresh together. Variants groups
 * alternative uploads, and more than one switches the primary button from Descargar to Opciones.
 * All other properties are plain and raise no changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LandaBex.Helpers; // ImageInternetHelper.CleanGameTitle
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Models
{
    public class ServerTorrentItem : INotifyPropertyChanged
    {
        private BitmapImage? _coverImage;
        private bool _isProcessing;
        private bool _isDownloading;

        public long Id { get; set; }

        /// <summary>
        /// Used to build a magnet link when MagnetUri is blank.
        /// </summary>
        public string InfoHash { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string OriginalName { get; set; } = string.Empty;
        public string SearchableName { get; set; } = string.Empty;
        public string NormalizedName { get; set; } = string.Empty;

        /// <summary>
        /// Shown through DisplaySize, which formats it with FormatBytes.
        /// </summary>
        public long SizeBytes { get; set; }

        public string MagnetUri { get; set; } = string.Empty;

        public string Category { get; set; } = string.Empty;

        public bool IsGame { get; set; }

        public int GameScore { get; set; }

        /// <summary>
        /// Read as a fraction: ConfidenceText multiplies by 100 and rounds, e.g. 0.873 shows 87%,
        /// and 0.125 shows 12% because Math.Round rounds halves to even.
        /// </summary>
        public double GameConfidence { get; set; }

        /// <summary>
        /// Alias over GameConfidence; both names read and write the same value.
        /// </summary>
        public double Confidence
        {
            get => GameConfidence;
            set => GameConfidence = value;
        }

        public double PriorityScore { get; set; }

        public DateTime? FirstSeenAt { get; set; }

        public DateTime? LastSeenAt { get; set; }

        public int PeerCount { get; set; }

        /// <summary>
        /// Shown by PeerDisplayText only when Seeders and Leechers are both zero or below.
        /// </summary>
        public int RecentPeerCount { get; set; }

        public int Seeders { get; set; }

        public int Leechers { get; set; }

        public string MetadataStatus { get; set; } = string.Empty;

        public string GameDetectionStatus { get; set; } = string.Empty;

        /// <summary>
        /// Shown by TrustText only when none of the fake, VIP or trusted flags is set; a blank
        /// value falls back to Sin senal.
        /// </summary>
        public string UploaderStatus { get; set; }

        public bool IsTrusted { get; set; }

        public bool IsVip { get; set; }

        public bool IsPossibleFake { get; set; }

        public int TrustScore { get; set; }

        public string TrustReasons { get; set; }

        public double ActivityScore { get; set; }

        public string CoverUrl { get; set; }

        /// <summary>
        /// The equality check skips redundant events. Otherwise it notifies IsNotProcessing and
        /// every button property that may depend on it.
        /// </summary>
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                if (_isProcessing == value) return;
                _isProcessing = value;
                Notify(nameof(IsProcessing));
                Notify(nameof(IsNotProcessing));
                Notify(nameof(IsDownloadActionEnabled));
                Notify(nameof(IsPrimaryActionEnabled));
                Notify(nameof(DownloadButtonFontSize));
                Notify(nameof(PrimaryActionText));
                Notify(nameof(PrimaryActionFontSize));
            }
        }

        public bool IsNotProcessing => !IsProcessing;

        /// <summary>
        /// Follows the same pattern as IsProcessing; DownloadButtonText and its font size change
        /// with this flag.
        /// </summary>
        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                if (_isDownloading == value) return;
                _isDownloading = value;
                Notify(nameof(IsDownloading));
                Notify(nameof(DownloadButtonText));
                Notify(nameof(IsDownloadActionEnabled));
                Notify(nameof(IsPrimaryActionEnabled));
                Notify(nameof(DownloadButtonFontSize));
                Notify(nameof(PrimaryActionText));
                Notify(nameof(PrimaryActionFontSize));
            }
        }

        /// <summary>
        /// Both flags must be false to download; e.g. IsDownloading true disables the plain
        /// download button.
        /// </summary>
        public bool IsDownloadActionEnabled => !IsProcessing && !IsDownloading;
        /// <summary>
        /// With variants the button opens options, so only IsProcessing blocks it and an ongoing
        /// download does not.
        /// </summary>
        public bool IsPrimaryActionEnabled => HasVariants ? !IsProcessing : IsDownloadActionEnabled;
        public string DownloadButtonText => IsDownloading ? "Descargando" : "Descargar";
        public double DownloadButtonFontSize => IsDownloading ? 12 : 14;
        /// <summary>
        /// Three variants give Opciones at size 13; a single item that is downloading gives
        /// Descargando at size 12.
        /// </summary>
        public string PrimaryActionText => HasVariants ? "Opciones" : DownloadButtonText;
        public double PrimaryActionFontSize => HasVariants ? 13 : DownloadButtonFontSize;

        /// <summary>
        /// Its backing field is declared further down, but field initializers run before the
        /// constructor regardless of position, so it starts as an empty string.
        /// </summary>
        public string ProcessingText
        {
            get => _processingText;
            set
            {
                if (_processingText == value) return;
                _processingText = value;
                Notify(nameof(ProcessingText));
            }
        }

        /// <summary>
        /// The reference check avoids events when the same image object is reassigned.
        /// </summary>
        public BitmapImage? CoverImage
        {
            get => _coverImage;
            set
            {
                if (_coverImage == value) return;
                _coverImage = value;
                Notify(nameof(CoverImage));
            }
        }

        /// <summary>
        /// Picks the first non-blank name in the order Title, NormalizedName, OriginalName,
        /// SearchableName, then Name even if blank.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var raw = !string.IsNullOrWhiteSpace(Title) ? Title
                      : !string.IsNullOrWhiteSpace(NormalizedName) ? NormalizedName
                      : !string.IsNullOrWhiteSpace(OriginalName) ? OriginalName
                      : !string.IsNullOrWhiteSpace(SearchableName) ? SearchableName
                      : Name;

                var clean = Helpers.ImageInternetHelper.CleanGameTitle(raw);
                // If the cleaned title comes back blank, the raw name is shown instead.
                return string.IsNullOrWhiteSpace(clean) ? raw : clean;
            }
        }

        public string DisplaySize => FormatBytes(SizeBytes);

        public string ConfidenceText => $"{Math.Round(GameConfidence * 100)}%";

        /// <summary>
        /// Example: 12 seeders and 3 leechers show 12/3; with both at 0 and 7 recent peers it shows
        /// 7.
        /// </summary>
        public string PeerDisplayText
        {
            get
            {
                if (Seeders <= 0 && Leechers <= 0) return RecentPeerCount.ToString();
                return $"{Seeders}/{Leechers}";
            }
        }

        /// <summary>
        /// Priority is fake, then VIP, then trusted, so a VIP upload flagged as a possible fake
        /// shows Posible fake.
        /// </summary>
        public string TrustText
        {
            get
            {
                if (IsPossibleFake) return "Posible fake";
                if (IsVip) return "VIP";
                if (IsTrusted) return "Trusted";
                return string.IsNullOrWhiteSpace(UploaderStatus) ? "Sin senal" : UploaderStatus;
            }
        }

        /// <summary>
        /// Only the setter notifies. Adding to or removing from the current list in place raises
        /// nothing, so bindings see a change only when a new list is assigned.
        /// </summary>
        private List<ServerTorrentItem> _variants = new();
        public List<ServerTorrentItem> Variants
        {
            get => _variants;
            set
            {
                // Null is replaced by an empty list so the count-based members stay valid.
                _variants = value ?? new List<ServerTorrentItem>();
                Notify(nameof(Variants));
                Notify(nameof(VariantCount));
                Notify(nameof(HasVariants));
                Notify(nameof(VariantBadgeText));
                Notify(nameof(PrimaryActionText));
                Notify(nameof(PrimaryActionFontSize));
                Notify(nameof(IsPrimaryActionEnabled));
            }
        }
        /// <summary>
        /// An empty list counts as 1, the item itself, and HasVariants needs at least two. A list
        /// of 3 gives the badge 3 ops., while a list of 1 or 0 gives no badge.
        /// </summary>
        public int VariantCount => Variants.Count == 0 ? 1 : Variants.Count;
        public bool HasVariants => VariantCount > 1;
        public string VariantBadgeText => HasVariants ? $"{VariantCount} ops." : string.Empty;

        private string _processingText = string.Empty;

        /// <summary>
        /// Example: 1.5 GB, 12/3 peers and a VIP uploader give 1.5 GB | 12/3 | VIP.
        /// </summary>
        public string DetailLine => $"{DisplaySize} | {PeerDisplayText} | {TrustText}";
        /// <summary>
        /// Prefers the raw Title, then Name, and falls back to the cleaned DisplayName only when
        /// both are blank.
        /// </summary>
        public string FullVariantTitle
        {
            get
            {
                var raw = !string.IsNullOrWhiteSpace(Title) ? Title :
                          !string.IsNullOrWhiteSpace(Name) ? Name :
                          DisplayName;
                return string.IsNullOrWhiteSpace(raw) ? DisplayName : raw;
            }
        }

        /// <summary>
        /// Uses MagnetUri when present, otherwise prefixes InfoHash with the btih magnet scheme. An
        /// empty result, when both are blank, means there is nothing to open.
        /// </summary>
        public string MagnetToOpen =>
            !string.IsNullOrWhiteSpace(MagnetUri)
                ? MagnetUri
                : string.IsNullOrWhiteSpace(InfoHash)
                    ? string.Empty
                    : "magnet:?xt=urn:btih:" + InfoHash;

        /// <summary>
        /// LastSeenAt wins over FirstSeenAt. Only values of Utc kind are converted to local time;
        /// Local and Unspecified values print as stored, in day/month hour:minute form.
        /// </summary>
        public string SeenText
        {
            get
            {
                var seen = LastSeenAt ?? FirstSeenAt;
                if (!seen.HasValue) return "Sin fecha";
                var localTime = seen.Value.Kind == DateTimeKind.Utc ? seen.Value.ToLocalTime() : seen.Value;
                return localTime.ToString("dd/MM HH:mm");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the name when none is passed; the setters here pass it
        /// explicitly.
        /// </summary>
        private void Notify([CallerMemberName] string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Divides by 1024 until the value drops below 1024 or reaches TB, then prints up to two
        /// decimals with the current culture's separator. For example, 1,610,612,736 bytes passes
        /// through KB and MB to 1.5 GB, and 500 bytes stays 500 B.
        /// </summary>
        private static string FormatBytes(long bytes)
        {
            // Zero or negative sizes show -- rather than 0 B.
            if (bytes <= 0) return "--";

            string[] suffixes = { "B", "KB", "MB", "GB", "TB" };
            double value = bytes;
            int index = 0;
            while (value >= 1024 && index < suffixes.Length - 1)
            {
                value /= 1024;
                index++;
            }

            return $"{value:0.##} {suffixes[index]}";
        }
    }
}
