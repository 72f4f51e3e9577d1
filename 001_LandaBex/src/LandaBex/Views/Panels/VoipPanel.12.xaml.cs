/*
 * Handles the voice panel's delete actions and its bridge to the embedded web voice client.
 * Deleting a channel or a community first asks for confirmation and calls the communities API only
 * when the primary button is chosen. The view is then refreshed or another community is selected,
 * and any failure is shown in a message dialog. Avatar maps and other scripts are sent to the web
 * view as JavaScript, which needs InicializarWebView to have created CoreWebView2 first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Devices.Enumeration;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using Windows.Storage;
using Windows.Storage.Streams;
using WinIU3_Dalletro_Launcher.Services;
using LandaBex.Contracts;
using LandaBex.Services;
using LandaBex.Services.Calmezo;
using LandaBex.Services.Voip;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
    private async Task EliminarCanalAsync(CanalInfo canal)
    {
        // A channel without an Id cannot be deleted on the backend, so it is skipped without a
        // dialog.
        if (!canal.Id.HasValue)
            return;

        // Close is the default button, so pressing Enter cancels instead of deleting.
        var dlg = new ContentDialog
        {
            Title = "Eliminar canal",
            Content = $"Se eliminará '{canal.Titulo}'.",
            PrimaryButtonText = "Eliminar",
            CloseButtonText = "Cancelar",
            DefaultButton = ContentDialogButton.Close,
            XamlRoot = XamlRoot
        };

        var result = await dlg.ShowAsync();
        if (result != ContentDialogResult.Primary)
            return;

        try
        {
            await _voipCommunitiesApi.BorrarCanalAsync(canal.Id.Value);
            // The current community is reloaded only after the backend delete succeeds, so a
            // failed delete leaves the tree unchanged.
            await RecargarComunidadActualAsync();
        }
        catch (Exception ex)
        {
            await MostrarMensajeVoipAsync("No se pudo eliminar el canal", ex.Message);
        }
    }
    private async Task EliminarComunidadAsync(VoipCommunitySidebarItem community)
    {
        var dlg = new ContentDialog
        {
            Title = "Eliminar comunidad",
            Content = $"Se eliminará '{community.Name}' y sus canales. Esta acción no se puede deshacer.",
            PrimaryButtonText = "Eliminar",
            CloseButtonText = "Cancelar",
            DefaultButton = ContentDialogButton.Close,
            XamlRoot = XamlRoot
        };

        var result = await dlg.ShowAsync();
        if (result != ContentDialogResult.Primary)
            return;

        try
        {
            await _voipCommunitiesApi.BorrarComunidadAsync(community.Id);
            // The sidebar entry is removed only once the backend call has returned without
            // throwing.
            _voipCommunities.Remove(community);

            // Deleting the community being viewed switches to the local default one, so the panel
            // no longer shows channels that were removed.
            if (_currentCommunity?.Id == community.Id && !_currentCommunity.IsLocalDefault)
            {
                var local = _voipCommunities.FirstOrDefault(x => x.IsLocalDefault);
                if (local is not null)
                    await SeleccionarComunidadAsync(local);
            }
        }
        catch (Exception ex)
        {
            await MostrarMensajeVoipAsync("No se pudo eliminar", ex.Message);
        }
    }
    private async Task EnviarAvataresAlWebView()
    {
        var avatarMap = new Dictionary<string, string>();

        var selfName = Info.Session.Usuario?.Gamertag;
        if (!string.IsNullOrWhiteSpace(selfName))
            avatarMap[selfName] = $"https://launcher.example/avatars/{selfName}.png";

        // RecorrerNodo is called with the shared map for each root node of the channel tree.
        foreach (var node in TV_Canales.RootNodes)
            RecorrerNodo(node, avatarMap);

        var json = JsonSerializer.Serialize(avatarMap);

        // The map is serialized and compared ordinally with the last one sent, so an unchanged map
        // makes no script call.
        if (string.Equals(_lastAvatarMapJson, json, StringComparison.Ordinal))
            return;

        _lastAvatarMapJson = json;
        await LiveKitWebView.ExecuteScriptAsync($"window.lkApplyAvatars({json});");
    }
    private async Task<string?> EvalJsAsync(string script)
    {
        if (LiveKitWebView?.CoreWebView2 == null)
            return null;

        // WebView2 returns the script result JSON-encoded, so a string comes back wrapped in
        // quotes.
        return await LiveKitWebView.CoreWebView2.ExecuteScriptAsync(script);
    }

    private async Task ExecJsAsync(string script)
    {
        if (LiveKitWebView?.CoreWebView2 == null)
            return;

        await LiveKitWebView.CoreWebView2.ExecuteScriptAsync(script);
    }
    public static async Task<string?> GetWebCamDeviceNameFromId(string deviceId)
    {
        // A blank ID and the literal "default" both return "default" without enumerating devices.
        if (string.IsNullOrWhiteSpace(deviceId) || deviceId == "default") return "default";

        try
        {
            var devices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

            if (devices != null)
            {
                foreach (var d in devices)
                {
                    // IDs are compared case-insensitively, and the first matching capture device
                    // supplies the name.
                    if (d.Id.Equals(deviceId, StringComparison.OrdinalIgnoreCase)) return d.Name;
                }
            }
        }
        catch
        {
           
        }

        // When no device matches or enumeration throws, the raw ID is returned, so "abc" comes
        // back as "abc".
        return deviceId;
    }
    private async void InicializarWebView()
    {
        // CoreWebView2 is null until this await completes, so the mappings and handlers below
        // depend on it.
        await LiveKitWebView.EnsureCoreWebView2Async();

        var webAssetsFolder = Path.Combine(AppContext.BaseDirectory, "Assets");
        // Pages can request files from the app's Assets folder under the "appassets" host name.
        LiveKitWebView.CoreWebView2.SetVirtualHostNameToFolderMapping(
            "appassets",
            webAssetsFolder,
            CoreWebView2HostResourceAccessKind.Allow);

        // EnsureStorage is called before RootFolder is mapped to the "calmezodata" host.
        CalmezoStorageService.EnsureStorage();
        LiveKitWebView.CoreWebView2.SetVirtualHostNameToFolderMapping(
            "calmezodata",
            CalmezoStorageService.RootFolder,
            CoreWebView2HostResourceAccessKind.Allow);

        LiveKitWebView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
        LiveKitWebView.CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;
        LiveKitWebView.NavigationCompleted += LiveKitWebView_NavigationCompleted;
    }
}
