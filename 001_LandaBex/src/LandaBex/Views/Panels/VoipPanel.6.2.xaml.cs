/*
 * Handles WebView2 hosting for the voice panel. One method prepares the LiveKit view: it serves
 * the app's Assets folder under a virtual host and hooks the view's message, permission and
 * navigation events. A pointer handler turns a chat message's border into an embedded YouTube
 * player on the first press.
 */
using CommunityToolkit.WinUI.UI.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Windows.UI;
using LandaBex.Models.ChatMessages;
using Newtonsoft.Json.Linq;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel
    {
        private async void InicializarWebView()
        {
            await LiveKitWebView.EnsureCoreWebView2Async();

            // Mapear virtual host para assets locales
            var assetsPath = Path.Combine(AppContext.BaseDirectory, "Assets");
            // Requests to the host name appassets are answered from the Assets folder beside the
            // executable.
            LiveKitWebView.CoreWebView2.SetVirtualHostNameToFolderMapping(
                "appassets",
                assetsPath,
                CoreWebView2HostResourceAccessKind.Allow
            );

            // Escuchar mensajes desde JS
            LiveKitWebView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;

            // Eventos de permisos (mic/cam)
            LiveKitWebView.CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;

            // Inyectar JS despues de que cargue
            LiveKitWebView.NavigationCompleted += LiveKitWebView_NavigationCompleted;
        }

        /// <summary>
        /// e.Handled is set before any check, so every press on the border stops propagating, even
        /// when nothing is loaded.
        /// </summary>
        private async void Border_PointerPressed(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Marcar el evento como manejado para detener la propagacion
            e.Handled = true;

            if (sender is Border border)
            {
                // A border that already holds a WebView2 was loaded by an earlier press, so it is
                // not rebuilt.
                if (border.Child is WebView2)
                    return;

                if (border.DataContext is ChatMessageItemModel chat)
                {
                    if (string.IsNullOrWhiteSpace(chat.EmbedUrl)) return;

                    WebView2 webView = new()
                    {
                        Width = border.Width,
                        Height = border.Height,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch
                    };

                    border.Child = webView;

                    await webView.EnsureCoreWebView2Async();

                    // Example: ".../embed/abc123?start=5" gives "abc123?start=5" after "/embed/",
                    // then "abc123" before '?'. A URL without "/embed/" is kept whole up to any
                    // '?'.
                    var videoId = chat.EmbedUrl.Split("/embed/").Last().Split('?')[0];

                    // The id is escaped before it goes into the player page's query string.
                    string urlHtm = $"https://launcher-host.example/ytb/ytplayer.html?id={Uri.EscapeDataString(videoId)}";
                    webView.Source = new Uri(urlHtm);
                }
            }
        }
    }
}
