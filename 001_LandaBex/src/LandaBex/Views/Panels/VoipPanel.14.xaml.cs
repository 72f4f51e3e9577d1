/*
 * Builds the panel's dialogs and handlers in code rather than markup. The invite dialog creates
 * its controls locally and wires lambdas to them, so generating an invite and copying it share
 * state only through those captured controls. The message dialog, the icon picker and the video
 * tap handler each stand alone. Both dialogs need the page's XamlRoot, so they work only after the
 * page is in the visual tree, and the picker must be bound to the main window before it opens.
 */
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.LoggerTXT;
using LandaBex.Meneger;
using LandaBex.Models;
using LandaBex.Models.Discord;
using LandaBex.Models.Discord.Audio;
using LandaBex.Models.Discord.Video.Rtp;
using LandaBex.Models.AutoUpdater;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Mods;
using LandaBex.Models.VoicesLive;
using LandaBex.Models.Profile;
using LandaBex.Views.Cards;
using LandaBex.Views.Pages;
using Microsoft.UI;
using Microsoft.UI.Composition.SystemBackdrops;
using Microsoft.UI.Input;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.UI.Xaml.Data;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Web;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Threading.Tasks;
using WinRT;
using WinRT.Interop;
using WinUIEx;
using Windows.ApplicationModel.DataTransfer;
using Windows.ApplicationModel.DataTransfer.DragDrop;
using Windows.System;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
    /// <summary>
    /// The returned task completes when the user closes the dialog, not when an invite is created.
    /// The user may generate several invites before closing.
    /// </summary>
    private async Task MostrarInviteDialogAsync(CanalInfo canal)
    {
        var nickBox = new TextBox
        {
            Header = "Nick",
            Text = GetNextInviteNick()
        };
        var minutesBox = new TextBox
        {
            Header = "Duración en minutos",
            Text = "60"
        };
        var permanentCheck = new CheckBox
        {
            Content = "Invite fijo",
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
        };
        var urlBox = new TextBox
        {
            Header = "URL generada",
            IsReadOnly = true,
            Visibility = Visibility.Collapsed,
            TextWrapping = TextWrapping.Wrap
        };
        var statusText = new TextBlock
        {
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.Gray),
            TextWrapping = TextWrapping.Wrap
        };
        var generateButton = new Button
        {
            Content = "Generar Invite",
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        var copyButton = new Button
        {
            Content = "Copiar en clipboard",
            HorizontalAlignment = HorizontalAlignment.Stretch,
            IsEnabled = false
        };

        // A fixed invite sends zero minutes and locks the box. Unchecking restores the 60-minute
        // default only while the box still holds that zero.
        permanentCheck.Checked += (_, _) =>
        {
            minutesBox.Text = "0";
            minutesBox.IsEnabled = false;
        };
        permanentCheck.Unchecked += (_, _) =>
        {
            if (minutesBox.Text == "0")
                minutesBox.Text = "60";
            minutesBox.IsEnabled = true;
        };

        generateButton.Click += async (_, _) =>
        {
            statusText.Text = "Generando invite...";
            // Disabling the button stops overlapping requests, and the finally block re-enables it
            // even when the call throws.
            generateButton.IsEnabled = false;

            try
            {
                // The duration is sent in seconds, and text that won't parse falls back to 60
                // minutes. For example, "90" gives 5400, "abc" gives 3600, and a fixed invite
                // gives 0. Self-hosted communities pass null instead of "public".
                var response = await ApiClient.Instance.CreateServerInviteAsync(
                    canal.Id,
                    nickBox.Text,
                    permanentCheck.IsChecked == true,
                    IsSelfHostedCommunity(canal) ? null : "public",
                    (int.TryParse(minutesBox.Text, out var parsedMinutes) ? parsedMinutes : 60) * 60,
                    1);

                // Success is compared with true, so a null flag counts as failure. A success with
                // an empty URL also falls through to the error text.
                if (response.Success == true && !string.IsNullOrWhiteSpace(response.InviteUrl))
                {
                    urlBox.Text = response.InviteUrl;
                    urlBox.Visibility = Visibility.Visible;
                    copyButton.IsEnabled = true;
                    statusText.Text = "Invite generado correctamente.";
                }
                else
                {
                    statusText.Text = string.IsNullOrWhiteSpace(response.Message)
                        ? "No se pudo generar el invite."
                        : response.Message;
                }
            }
            catch (Exception ex)
            {
                // The exception details go only to the log, and the user sees the generic message.
                Logger.Log("[VOIP]: Error generando invite.");
                Logger.LogException(ex);
                statusText.Text = "No se pudo generar el invite.";
            }
            finally
            {
                generateButton.IsEnabled = true;
            }
        };

        // The copy button is enabled only after a URL has been shown, so the text copied is the
        // latest generated invite.
        copyButton.Click += (_, _) =>
        {
            var dataPackage = new DataPackage();
            dataPackage.SetText(urlBox.Text ?? "");
            Clipboard.SetContentWithOptions(dataPackage, null);
        };

        var panel = new StackPanel { Spacing = 12, MinWidth = 420 };
        panel.Children.Add(new TextBlock { Text = $"Canal: {canal.Titulo}", Foreground = new SolidColorBrush(Microsoft.UI.Colors.White), FontWeight = FontWeights.SemiBold });
        panel.Children.Add(nickBox);
        panel.Children.Add(minutesBox);
        panel.Children.Add(permanentCheck);
        panel.Children.Add(generateButton);
        panel.Children.Add(urlBox);
        panel.Children.Add(copyButton);
        panel.Children.Add(statusText);

        // In WinUI 3, a ContentDialog needs the XamlRoot of the host page to know where to appear.
        var dialog = new ContentDialog
        {
            Title = "Crear invite",
            Content = panel,
            CloseButtonText = "Cerrar",
            XamlRoot = XamlRoot
        };

        await dialog.ShowAsync();
    }

    private async Task MostrarMensajeVoipAsync(string title, string message)
    {
        var dialog = new ContentDialog
        {
            Title = title,
            Content = message,
            CloseButtonText = "Aceptar",
            XamlRoot = XamlRoot
        };

        await dialog.ShowAsync();
    }

    /// <summary>
    /// Returns null when the user cancels. Throws InvalidOperationException for files over 524,288
    /// bytes, so callers must catch it: a file of exactly 512 KB passes, and one byte more is
    /// rejected.
    /// </summary>
    private static async Task<(string Base64, string ContentType, string FileName)?> PickCommunityIconAsync()
    {
        var picker = new Windows.Storage.Pickers.FileOpenPicker();
        picker.FileTypeFilter.Add(".png");
        picker.FileTypeFilter.Add(".jpg");
        picker.FileTypeFilter.Add(".jpeg");
        picker.FileTypeFilter.Add(".webp");
        picker.FileTypeFilter.Add(".ico");

        // Desktop WinUI pickers have no window of their own, so they must be given the owner
        // window's handle before they are shown.
        InitializeWithWindow.Initialize(picker, WindowNative.GetWindowHandle(App.MainAppWindow));
        var file = await picker.PickSingleFileAsync();
        if (file == null)
            return null;

        // The whole file is read into memory before its size is checked.
        var bytes = await File.ReadAllBytesAsync(file.Path);
        if (bytes.Length > 512 * 1024)
            throw new InvalidOperationException("El icono no puede superar 512 KB.");

        return (Convert.ToBase64String(bytes), GetIconContentType(file.FileType), file.Name);
    }

    private async void VideoThumbnail_Tapped(object sender, PointerRoutedEventArgs e)
    {
        // Marking the tap handled keeps it from reaching parent elements, such as the message item
        // underneath.
        e.Handled = true;

        // Once the thumbnail has been replaced by a player, later taps on it do nothing.
        if (sender is not Border border || border.Child is WebView2)
            return;

        if (border.DataContext is not ChatMessageItemModel item || string.IsNullOrWhiteSpace(item.EmbedUrl))
            return;

        var webView = new WebView2
        {
            Width = border.Width,
            Height = border.Height,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch
        };

        // The WebView2 is attached to the tree before it is initialized, and its Source is set
        // only after initialization finishes.
        border.Child = webView;
        await webView.EnsureCoreWebView2Async();
        // The id is the text after the last "/embed/", cut at the first '?'. For example,
        // ".../embed/abc123?start=5" gives "abc123". It is escaped before being placed in the
        // query string.
        var videoId = item.EmbedUrl.Split("/embed/").Last().Split('?')[0];
        webView.Source = new Uri($"https://video-embed.example/ytb/ytplayer.html?id={Uri.EscapeDataString(videoId)}");
    }
}
