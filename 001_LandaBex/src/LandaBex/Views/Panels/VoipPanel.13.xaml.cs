/*
 * Shows two modal dialogs on the voice-chat page: one adds a text or voice channel to the selected
 * community, and the other creates a new community. Each builds its input controls and awaits the
 * dialog. It drops the request if the user cancels or leaves the name blank, and otherwise calls
 * the communities API. After a channel is created, the current community reloads. After a
 * community is created, the returned detail is mapped to a sidebar item, appended to the list and
 * selected. Exceptions from these calls are shown as a message rather than thrown.
 */
using LandaBex.Services;
using LandaBex.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System.Net.Http;
using System.Text.Json;
using VoipCommunityDto = LandaBex.Services.Api.VoipCommunityDetailDto;
using VoipChannelDto = LandaBex.Services.Api.VoipChannelDto;
using UWPApp = Microsoft.UI.Xaml.Application;
using Windows.System;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        private async Task MostrarCrearCanalDialogAsync(string channelType)
        {
            // Without a selected community, for the local default entry, or when the user cannot
            // manage it, no dialog is shown at all.
            if (_currentCommunity is null || _currentCommunity.IsLocalDefault || !_currentCommunity.CanManage)
                return;

            // Only the exact value "Text" gets the text-channel wording; any other channelType
            // gets the voice title and placeholders.
            var nameBox = new TextBox { Header = "Nombre", PlaceholderText = channelType == "Text" ? "general" : "General", MaxLength = 80 };
            var iconBox = new TextBox { Header = "Icono", PlaceholderText = channelType == "Text" ? "💬" : "🎧", MaxLength = 8 };
            var panel = new StackPanel { Spacing = 12, MinWidth = 380 };
            panel.Children.Add(nameBox);
            panel.Children.Add(iconBox);
            var dialog = new ContentDialog
            {
                Title = channelType == "Text" ? "Añadir canal de texto" : "Añadir canal de voz",
                Content = panel,
                PrimaryButtonText = "Crear",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };
            var result = await dialog.ShowAsync();
            if (result != ContentDialogResult.Primary)
                return;

            // The name is trimmed before the check, so a name of only spaces ends the method
            // silently.
            var name = nameBox.Text?.Trim();
            if (string.IsNullOrWhiteSpace(name))
                return;

            try
            {
                // Privacy and SortOrder 100 are fixed here; this dialog gives the user no control
                // over them.
                await _voipCommunitiesApi.CrearCanalAsync(_currentCommunity.Id, new CreateVoipChannelRequest
                {
                    Name = name,
                    Type = channelType,
                    Icon = CleanText(iconBox.Text),
                    IsPrivate = false,
                    SortOrder = 100
                });
                // The reload sits inside the same try block, so a failed reload is reported with
                // the same "could not create" message even though the channel was created.
                await RecargarComunidadActualAsync();
            }
            catch (Exception ex)
            {
                await MostrarMensajeVoipAsync("No se pudo crear el canal", ex.Message);
            }
        }

        private async Task MostrarCrearComunidadDialogAsync()
        {
            // The nulls and false produce an empty, public form; the returned controls are read
            // back after the dialog closes.
            var (panel, nameBox, descriptionBox, imageBox, iconBox, iconTypeBox, privateCheck) = CrearFormularioComunidad(null, null, null, null, null, false);
            var dialog = new ContentDialog
            {
                Title = "Crear comunidad",
                Content = panel,
                PrimaryButtonText = "Crear",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };
            var result = await dialog.ShowAsync();
            if (result != ContentDialogResult.Primary)
                return;

            var name = nameBox.Text?.Trim();
            if (string.IsNullOrWhiteSpace(name))
                return;

            try
            {
                var built = await _voipCommunitiesApi.CrearComunidadAsync(new CreateVoipCommunityRequest
                {
                    Name = name,
                    Description = CleanText(descriptionBox.Text),
                    ImageUrl = CleanText(imageBox.Text),
                    IconBase64 = CleanText(iconBox.Text),
                    IconContentType = CleanText(iconTypeBox.Text),
                    IsPrivate = privateCheck.IsChecked == true
                });
                // A null response ends the method with no message and no change to the list.
                if (built is null) return;

                var community = await MapSidebarItemAsync(built);
                // The item is appended before selection, so it is already in _voipCommunities when
                // SeleccionarComunidadAsync runs.
                _voipCommunities.Add(community);
                await SeleccionarComunidadAsync(community);
            }
            catch (Exception ex)
            {
                await MostrarMensajeVoipAsync("No se pudo crear", ex.Message);
            }
        }
    }
}
