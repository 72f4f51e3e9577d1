/*
 * Represents one community post for data binding, raising PropertyChanged when its editable fields
 * change. Setting Contenido raises both PropertyChanged and the ContenidoCambiado event, so
 * listeners can react to new text. ContenidoConLinks builds a new TextBlock on each read,
 * splitting the text into plain runs and clickable hyperlinks. The link preview setters also
 * notify ImagenVisibility, and ComentarioActual holds the comment being typed, with AddEmoji
 * appending to it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using LandaBex.Models.Comunidad;
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.ViewModels
{
    public class PostViewModel : INotifyPropertyChanged
    {
        public long Id { get; set; }
        public string AvatarUrl { get; set; }
        public string Titulo { get; set; }
        private string _contenido = "";
        public string Contenido
        {
            get => _contenido;
            set
            {
                // The equality guard prevents repeated notifications and event calls when the same
                // text is assigned again.
                if (_contenido != value)
                {
                    _contenido = value;
                    OnPropertyChanged();
                    // Raised after PropertyChanged and carries the new value; it is skipped when
                    // nothing changed.
                    ContenidoCambiado?.Invoke(this, value);
                }
            }
        }

        public event Action<PostViewModel, string> ContenidoCambiado;

        /// <summary>
        /// A new control is built on every get, and no setter raises a notification for this name,
        /// so a binding to it does not refresh when Contenido changes.
        /// </summary>
        public TextBlock ContenidoConLinks
        {
            get
            {
                var textBlock = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = 14,
                    Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 221, 221, 221))
                };

                // Null, empty or whitespace-only content yields an empty, styled TextBlock with no
                // inlines.
                if (string.IsNullOrWhiteSpace(Contenido))
                    return textBlock;

                // Regex para detectar links http/https
                var regex = new Regex(@"(https?:\/\/[^\s]+)", RegexOptions.IgnoreCase);
                var matches = regex.Matches(Contenido);

                // Marks where the text not yet emitted begins; it advances only past links that
                // were actually added.
                int lastIndex = 0;

                foreach (Match match in matches)
                {
                    // A rejected match leaves lastIndex unchanged, so its text is emitted later as
                    // plain text in the next preceding run or the trailing run.
                    if (!Uri.TryCreate(match.Value, UriKind.Absolute, out var uri))
                        continue;

                    // Texto antes del link
                    if (match.Index > lastIndex)
                    {
                        textBlock.Inlines.Add(new Run
                        {
                            Text = Contenido.Substring(lastIndex, match.Index - lastIndex)
                        });
                    }

                    // Link clickable usando Hyperlink
                    var link = new Hyperlink
                    {
                        NavigateUri = uri
                    };

                    link.Inlines.Add(new Run
                    {
                        Text = match.Value
                    });

                    textBlock.Inlines.Add(link);

                    lastIndex = match.Index + match.Length;
                }

                // Texto restante después del último link
                if (lastIndex < Contenido.Length)
                {
                    textBlock.Inlines.Add(new Run
                    {
                        Text = Contenido.Substring(lastIndex)
                    });
                }

                return textBlock;
            }
        }
        private string _linkUrl;
        public string LinkUrl
        {
            get => _linkUrl;
            set
            {
                if (_linkUrl != value)
                {
                    _linkUrl = value;
                    OnPropertyChanged();
                    // ImagenVisibility depends only on LinkImagenUrl, so this extra notification
                    // just makes bindings re-read an unchanged value.
                    OnPropertyChanged(nameof(ImagenVisibility));
                }
            }
        }
        private string _linkTitulo;
        public string LinkTitulo
        {
            get => _linkTitulo;
            set { if (_linkTitulo != value) { _linkTitulo = value; OnPropertyChanged(); } }
        }

        private string _linkDescripcion;
        public string LinkDescripcion
        {
            get => _linkDescripcion;
            set { if (_linkDescripcion != value) { _linkDescripcion = value; OnPropertyChanged(); } }
        }

        private string _linkImagenUrl;
        public string LinkImagenUrl
        {
            get => _linkImagenUrl;
            set
            {
                if (_linkImagenUrl != value)
                {
                    _linkImagenUrl = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(ImagenVisibility));
                }
            }
        }
        public bool Fijado { get; set; }
        public DateTime CreadoEn { get; set; }

        /// <summary>
        /// Any non-null value, including an empty string, makes the image Visible; only null
        /// collapses it.
        /// </summary>
        public Visibility ImagenVisibility =>
            LinkImagenUrl != null ? Visibility.Visible : Visibility.Collapsed;


        public ObservableCollection<ComentarioViewModel> Comentarios { get; set; } = new();
        public string Gamertag { get; set; } = "";
        public string Rol { get; set; } = "";
        private string _comentarioActual = "";
        public string ComentarioActual
        {
            get => _comentarioActual;
            set
            {
                if (_comentarioActual != value)
                {
                    _comentarioActual = value;
                    OnPropertyChanged(nameof(ComentarioActual));
                }
            }
        }

        /// <summary>
        /// Goes through the setter, so bindings update; a null emoji leaves the text equal and
        /// raises nothing.
        /// </summary>
        public void AddEmoji(string emoji)
        {
            ComentarioActual += emoji;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters that call this with no
        /// argument report their own name.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
