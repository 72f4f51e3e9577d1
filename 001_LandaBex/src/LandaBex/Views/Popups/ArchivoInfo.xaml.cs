/*
 * Fills a game details dialog when it opens. Metadata is fetched by the item's title, then by each
 * fallback title in turn, and sets the title, description, background and ordered screenshots.
 * Before the images are set, it searches RAWGService, picks the closest name, asks GameInfoHelper
 * for a YouTube URL and loads the extracted id into the WebView through a player page. Closing
 * stops and blanks the WebView, and lookup failures are logged or become null.
 */
using LandaBex.Domain;
using LandaBex.Helpers;
using LandaBex.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using WinIU3_Dalletro_Launcher.Services.Api;
using WinUIEx;
using static LandaBex.Helpers.GameInfoHelper;

namespace LandaBex.Views.Popups;

public sealed partial class ArchivoInfo : ContentDialog
{
    private readonly CommunityDownloadItem _item;
    /// <summary>
    /// Static, so every dialog instance reuses one client instead of creating its own.
    /// </summary>
    private static readonly HttpClient _httpClient = new HttpClient();
    public ArchivoInfo(CommunityDownloadItem item)
    {
        InitializeComponent();
        _item = item;
        Opened += ArchivoInfo_Opened;
        Closing += ArchivoInfo_Closing;

    }
    /// <summary>
    /// Ficha de un juego sin item de la comunidad: se busca por cada título candidato, en orden,
    /// hasta que uno tiene metadatos.
    /// </summary>
    public ArchivoInfo(string titulo, List<string> candidatos)
        : this(new CommunityDownloadItem { Titulo = titulo })
    {
        // Replaces the empty list from the field initializer. With the other constructor the list
        // stays empty, and only the item's title is searched.
        _candidatos = candidatos;
    }
    private readonly List<string> _candidatos = new();
    private void BTN_Close_Click(object sender, RoutedEventArgs e)
    {
        Hide();
    }

    private async void ArchivoInfo_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
    {
        try
        {
            var api = new GamesMetaDataApiClient(_httpClient);

            var metadata = await api.GetByTituloAsync(_item.Titulo);
            // ??= makes each candidate a fallback: once a lookup returns non-null, the remaining
            // candidates are not requested. For example, if the title misses and candidate one
            // hits, candidate two is never queried.
            foreach (var candidato in _candidatos)
                metadata ??= await api.GetByTituloAsync(candidato);

            if (metadata == null)
            {
                return;
            }

            TB_Titulo.Text = metadata.Titulo;
            TB_Descripcion.Text = metadata.DescripcionEs;

            // 🔥 TRAILER
            await ObtenerVideoYoutube(metadata.Titulo);

            // BACKGROUND
            if (!string.IsNullOrEmpty(metadata.BackgroundImage))
            {
                // This runs only after the trailer lookup has finished, so the background and
                // screenshots appear after the video search completes or finds nothing.
                IMG_Background.Source = new BitmapImage(new Uri(metadata.BackgroundImage));
            }

            // SCREENSHOTS
            if (metadata.Screenshots != null)
            {
                // 🔥 ordenadas por prioridad
                IC_Screenshots.ItemsSource = metadata.Screenshots
                    .OrderBy(x => x.Orden)
                    .Select(x => x.ImageUrl);
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a malformed image URL passed to the Uri constructor, is only
            // written to debug output.
            Debug.WriteLine("Error cargando metadata: " + ex.Message);
        }
    }
    private void ArchivoInfo_Closing(
    ContentDialog sender,
    ContentDialogClosingEventArgs args)
    {
        try
        {
            if (WV_Video?.CoreWebView2 != null)
            {
                // Stopping, navigating to a blank black page and clearing Source ensure the
                // trailer does not keep playing once the dialog closes. Errors during this
                // teardown are ignored.
                WV_Video.CoreWebView2?.Stop();
            }

            // descargar página real
            WV_Video.NavigateToString(
                "<html><body style='background:black'></body></html>"
            );

            WV_Video.Source = null;
        }
        catch
        {
        }
    }
    private async Task ObtenerVideoYoutube(string titulo)
    {
        var videoUrl = await ObtenerYoutubeJuegoAsync(titulo);

        if (!string.IsNullOrWhiteSpace(videoUrl))
        {
            // A URL in none of the recognised formats yields an empty id.
            string id = ExtractYouTubeId(videoUrl);

            await WV_Video.EnsureCoreWebView2Async();

            WV_Video.Source = new Uri(
                $"https://launcher.example/ytb/ytplayer.html?id={id}"
            );
        }
    }
    public async Task<string?> ObtenerYoutubeJuegoAsync(string titulo)
    {
        try
        {
            // Any exception from the search, the match or the video lookup returns null, the same
            // as finding nothing.
            var resultados = await RAWGService.SearchGameAsync(titulo);

            if (resultados == null || resultados.Count == 0)
                return null;

            var mejor = GetBestMatch(titulo, resultados);

            if (mejor == null)
                return null;

            return await GameInfoHelper
                .BuscarVideoYoutubeAsync(mejor.Name);
        }
        catch
        {
            return null;
        }
    }
    private RawgGameBasic GetBestMatch(
    string titulo,
    List<RawgGameBasic> resultados)
    {
        titulo = titulo.ToLower();

        // primero buscar match exacto
        var exacto = resultados
            .FirstOrDefault(r =>
                r.Name != null &&
                r.Name.ToLower().Contains(titulo));

        // The first result whose lowercased name contains the whole lowercased title wins. For
        // example, "portal" takes "Portal 2" if it is listed before "Portal".
        if (exacto != null)
            return exacto;

        // score por palabras
        RawgGameBasic mejorResultado = resultados[0];
        // Starting at -1 keeps the first result even when every score is 0. The strict > keeps the
        // earliest result on ties.
        int mejorScore = -1;

        foreach (var r in resultados)
        {
            string nombre = r.Name?.ToLower() ?? "";

            int score = GetSimilarityScore(titulo, nombre);

            if (score > mejorScore)
            {
                mejorScore = score;
                mejorResultado = r;
            }
        }

        return mejorResultado;
    }
    private int GetSimilarityScore(string a, string b)
    {
        int score = 0;

        // The score is the summed length of the title's words that appear as substrings of the
        // name. For example, "the witcher 3" against "witcher 3: wild hunt" gives witcher 7 + 3 1
        // = 8, and "the" adds nothing.
        var words = a.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        foreach (var word in words)
        {
            if (b.Contains(word))
                score += word.Length;
        }

        return score;
    }
    private string ExtractYouTubeId(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
            return "";

        // For example, "watch?v=abc&t=5", "youtu.be/abc?t=5" and "/embed/abc?rel=0" all yield abc.
        if (url.Contains("watch?v="))
            return url.Split("watch?v=")[1].Split('&')[0];

        if (url.Contains("youtu.be/"))
            return url.Split("youtu.be/")[1].Split('?')[0];

        if (url.Contains("/embed/"))
            return url.Split("/embed/")[1].Split('?')[0];

        return "";
    }
}
