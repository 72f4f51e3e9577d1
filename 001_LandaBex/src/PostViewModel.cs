/*
 * Holds one community post for display and editing, and recomputes its visible text whenever the
 * content or the expanded flag changes. Long content is cut to a fixed-length preview with an
 * ellipsis until the post is expanded. The shown text is rebuilt into a wrapped text block where
 * every http or https run becomes a clickable hyperlink. Link preview fields and the comment draft
 * notify bindings on change, and emoji are appended to the draft.
 */
using LandaBex.Models.Comunidad;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Windows.UI;

public class PostViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Character threshold for folding: content of 420 characters or fewer is always shown whole,
    /// and longer content is cut to exactly this many characters before trimming.
    /// </summary>
    private const int PreviewContentLength = 420;
    private bool _contenidoExpandido;
    private string _linkUrl;
    private string _linkTitulo;
    private string _linkDescripcion;
    private string _linkImagenUrl;

    public long Id { get; set; }

    public string AvatarUrl { get; set; }

    public string Titulo { get; set; }


    public ObservableCollection<ComentarioViewModel> Comentarios { get; set; }
    = new ObservableCollection<ComentarioViewModel>();

    private string _contenido = "";
    /// <summary>
    /// Setting the content raises change notifications for every property computed from it, so
    /// bound views refresh the preview, the link block, the long-text flag and the button label
    /// together; it then raises ContenidoCambiado with the new text. Nothing fires when the value
    /// is equal to the current one.
    /// </summary>
    public string Contenido
    {
        get => _contenido;
        set
        {
            if (_contenido != value)
            {
                _contenido = value;
                OnPropertyChanged(nameof(Contenido));
                OnPropertyChanged(nameof(ContenidoMostrado));
                OnPropertyChanged(nameof(ContenidoConLinks));
                OnPropertyChanged(nameof(IsContenidoLargo));
                OnPropertyChanged(nameof(IsContenidoExpanded));
                OnPropertyChanged(nameof(ExpandirContenidoTexto));
                ContenidoCambiado?.Invoke(this, value);
            }
        }
    }

    /// <summary>
    /// Raised after Contenido changes, with the post and the new content, and only after all
    /// property notifications have been sent.
    /// </summary>
    public event Action<PostViewModel, string> ContenidoCambiado;

    /// <summary>
    /// Switching the flag re-raises the display properties but not IsContenidoLargo, because that
    /// depends only on the content.
    /// </summary>
    public bool ContenidoExpandido
    {
        get => _contenidoExpandido;
        set
        {
            if (_contenidoExpandido != value)
            {
                _contenidoExpandido = value;
                OnPropertyChanged(nameof(ContenidoExpandido));
                OnPropertyChanged(nameof(ContenidoMostrado));
                OnPropertyChanged(nameof(ContenidoConLinks));
                OnPropertyChanged(nameof(IsContenidoExpanded));
                OnPropertyChanged(nameof(ExpandirContenidoTexto));
            }
        }
    }

    public bool IsContenidoLargo
    {
        // Whitespace-only or null content is never long; otherwise 420 characters counts as short
        // and 421 as long.
        get => !string.IsNullOrWhiteSpace(Contenido) && Contenido.Length > PreviewContentLength;
    }

    public bool IsContenidoExpanded => ContenidoExpandido;

    public string ExpandirContenidoTexto => ContenidoExpandido ? "Ver menos" : "Ver mas";

    public string ContenidoMostrado
    {
        get
        {
            // Short posts, and long posts once expanded, show the full unmodified content.
            if (!IsContenidoLargo || ContenidoExpandido)
                return Contenido;

            // For a 500-character post the first 420 characters are kept, trailing whitespace is
            // removed and "..." is added, giving at most 423 characters.
            var preview = Contenido.Substring(0, PreviewContentLength).TrimEnd();
            return preview + "...";
        }
    }

    /// <summary>
    /// Builds a new text block on every read, so each notification for this property hands the
    /// binding a fresh control built from ContenidoMostrado.
    /// </summary>
    public TextBlock ContenidoConLinks
    {
        get
        {
            var tb = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                FontSize = 14,
                Foreground = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221))
            };

            var texto = ContenidoMostrado;
            if (string.IsNullOrWhiteSpace(texto))
                return tb;

            var regex = new Regex(@"(https?:\/\/[^\s]+)", RegexOptions.IgnoreCase);
            var matches = regex.Matches(texto);

            int lastIndex = 0;

            foreach (Match m in matches)
            {
                // Adds plain text only when there is a gap, so adjacent matches or a match at
                // index 0 add no empty runs.
                if (m.Index > lastIndex)
                {
                    tb.Inlines.Add(new Run { Text = texto.Substring(lastIndex, m.Index - lastIndex) });
                }

                if (Uri.TryCreate(m.Value, UriKind.Absolute, out var uri))
                {
                    var hyperlink = new Hyperlink { NavigateUri = uri };
                    hyperlink.Inlines.Add(new Run { Text = m.Value });
                    tb.Inlines.Add(hyperlink);
                }
                else
                {
                    tb.Inlines.Add(new Run { Text = m.Value });
                }

                lastIndex = m.Index + m.Length;
            }

            // Adds any text after the last match; with no matches this adds the whole string as
            // one run.
            if (lastIndex < texto.Length)
            {
                tb.Inlines.Add(new Run { Text = texto.Substring(lastIndex) });
            }

            return tb;
        }
    }

    public string Gamertag { get; set; } = "";
    public string Rol { get; set; } = "";

    // Campos para el preview de links
    public string LinkUrl
    {
        get => _linkUrl;
        set
        {
            if (_linkUrl != value)
            {
                _linkUrl = value;
                OnPropertyChanged(nameof(LinkUrl));
                OnPropertyChanged(nameof(ImagenVisibility));
            }
        }
    }

    public string LinkTitulo
    {
        get => _linkTitulo;
        set
        {
            if (_linkTitulo != value)
            {
                _linkTitulo = value;
                OnPropertyChanged(nameof(LinkTitulo));
            }
        }
    }

    public string LinkDescripcion
    {
        get => _linkDescripcion;
        set
        {
            if (_linkDescripcion != value)
            {
                _linkDescripcion = value;
                OnPropertyChanged(nameof(LinkDescripcion));
            }
        }
    }

    public string LinkImagenUrl
    {
        get => _linkImagenUrl;
        set
        {
            if (_linkImagenUrl != value)
            {
                _linkImagenUrl = value;
                OnPropertyChanged(nameof(LinkImagenUrl));
                OnPropertyChanged(nameof(ImagenVisibility));
            }
        }
    }

    public bool Fijado { get; set; }
    public DateTime CreadoEn { get; set; }

    /// <summary>
    /// Shows the preview image for any non-null LinkImagenUrl, which is why both link setters raise
    /// this property.
    /// </summary>
    public Visibility ImagenVisibility =>
        LinkImagenUrl != null ? Visibility.Visible : Visibility.Collapsed;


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

    public void AddEmoji(string emoji)
    {
        // Goes through the property setter, so the draft binding is notified; appending an empty
        // string leaves the value equal and raises nothing.
        ComentarioActual += emoji;
    }


    /* NotifyPropertyChanged */
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Every caller in this class passes nameof explicitly, so the caller-name default is never
    /// used here.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string name = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

}
