/*
 * Shows the management dialogs for a voice-chat community: editing its details or deleting it,
 * managing its members through a popup, and inviting a user picked by gamertag. Editing first
 * fetches fresh detail from the API and fills a form with it. The delete button closes the edit
 * dialog and takes priority over whatever result the dialog returns. After a successful update,
 * the sidebar item is patched in place from the server response and the list is rebound. The open
 * community's channels or data reload only when the changed community is the one currently shown.
 * Failures from the update and invite calls are caught and shown with MostrarMensajeVoipAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LandaBex.Domain.Users;
using LandaBex.Services.Api;
using LandaBex.Views.Popups;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector {
        private async Task MostrarEditarComunidadDialogAsync(VoipCommunitySidebarItem community) {
            // Reads the stored detail rather than the sidebar copy, so the form opens with server
            // values; a null result ends the flow without showing anything.
            VoipCommunityDetailDto? detalle = await _voipCommunitiesApi.ObtenerComunidadAsync(community.Id);

            if (detalle is null) return;


            var (form, nameBox, descriptionBox, imageUrlBox, iconBox, iconTypeBox, privateCheck) = CrearFormularioComunidad(detalle.Name, detalle.Description, detalle.ImageUrl, detalle.IconBase64, detalle.IconContentType, detalle.IsPrivate);
            var eliminarButton = new Button {
                Content = "Eliminar comunidad",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 120, 35, 35)),
                Foreground = new SolidColorBrush(Colors.White)
            };
            form.Children.Add(eliminarButton);

            var dialog = new ContentDialog {
                Title = "Editar comunidad",
                Content = form,
                PrimaryButtonText = "Guardar",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };
            // Captured by the local handler and set before Hide, so that after ShowAsync returns
            // the delete choice can be told apart from Cancel, which closes the dialog the same
            // way.
            bool deleteRequested = false;


            void ConfirmarEliminar(object _, global::Microsoft.UI.Xaml.RoutedEventArgs __) {
                deleteRequested = true;
                dialog.Hide();
            }

            eliminarButton.Click += ConfirmarEliminar;
            ContentDialogResult result = await dialog.ShowAsync();


            // Checked before the result, because closing through the delete button does not yield
            // Primary; delete then runs through EliminarComunidadAsync, and no edits are saved.
            if (deleteRequested) {
                await EliminarComunidadAsync(community);
                return;
            }
            if (result != ContentDialogResult.Primary) return;


            // A blank name drops the edit silently, with no message; the optional fields go
            // through CleanText instead.
            string name = nameBox.Text?.Trim() ?? "";
            if (string.IsNullOrWhiteSpace(name)) return;
            try {
                VoipCommunityDetailDto? updated = await _voipCommunitiesApi.ActualizarComunidadAsync(community.Id, new UpdateVoipCommunityRequest {
                    Name = name,
                    Description = CleanText(descriptionBox.Text),
                    ImageUrl = CleanText(imageUrlBox.Text),
                    IconBase64 = CleanText(iconBox.Text),
                    IconContentType = CleanText(iconTypeBox.Text),
                    IsPrivate = privateCheck.IsChecked == true
                });
                if (updated is null) return;


                // Copies the server response rather than the typed values, so the item matches
                // what was stored; the icon source is rebuilt from the updated detail.
                community.Name = updated.Name;
                community.Description = updated.Description;
                community.ImageUrl = updated.ImageUrl;
                community.IconBase64 = updated.IconBase64;
                community.IconContentType = updated.IconContentType;
                community.IconSource = await BuildCommunityIconSourceAsync(updated);
                community.IsPrivate = updated.IsPrivate;
                community.CanManage = updated.CanManage;
                // Clearing and reassigning ItemsSource makes the ItemsControl regenerate its
                // items, so the changed fields appear in the sidebar.
                IC_Communities.ItemsSource = null;
                IC_Communities.ItemsSource = _voipCommunities;

                // Channels reload only when the edited community is the open one and not the local
                // default; _currentCommunity is pointed at this item so that later checks use the
                // updated instance.
                if (_currentCommunity?.Id == community.Id && !_currentCommunity.IsLocalDefault) {
                    _currentCommunity = community;
                    CargarCanalesComunidad(updated);
                }
            }
            catch (Exception ex) {
                await MostrarMensajeVoipAsync("No se pudo editar", ex.Message);
            }
        }

        private async Task MostrarGestionMiembrosComunidadDialogAsync(VoipCommunitySidebarItem community) {
            // Only manageable, non-default communities get this popup.
            if (community.IsLocalDefault || !community.CanManage) return;
            List<UsuarioGamertagComunidadDto> gamertags = await _usuarioApiClient.ObtenerGamertagComunidadAsync();
            // The popup receives the gamertag list once, plus the three callbacks it uses to load
            // members, invite and expel; its result is ignored.
            var dialog = new VoipCommunityUsersPopup(community.Name, gamertags, CargarMiembrosComunidadSeleccionada, InvitarUsuarioComunidadActualAsync, ExpulsarMiembroComunidadActualAsync) {
                XamlRoot = XamlRoot
            };
            _ = await dialog.ShowAsync();
        }

        private async Task MostrarInvitarUsuarioComunidadDialogAsync(VoipCommunitySidebarItem community) {
            if (community.IsLocalDefault || !community.CanManage) return;
            var picker = await CrearBuscadorUsuariosAsync();

            var stack = new StackPanel {
                Spacing = 12,
                MinWidth = 460
            };
            stack.Children.Add(picker.Content);

            var dialog = new ContentDialog {
                Title = $"Añadir usuario a {community.Name}",
                Content = stack,
                PrimaryButtonText = "Invitar",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };

            // Cancelling the primary click keeps the dialog open until a gamertag is selected, so
            // Invitar can only close it with a selection.
            void ValidarSeleccion(ContentDialog _, ContentDialogButtonClickEventArgs args) {
                if (string.IsNullOrWhiteSpace(picker.GetSelectedGamertag())) {
                    args.Cancel = true;
                }
            }

            dialog.PrimaryButtonClick += ValidarSeleccion;
            ContentDialogResult result = await dialog.ShowAsync();
            if (result != ContentDialogResult.Primary) return;

            // Read again after the dialog closes; the whitespace check repeats the validator's
            // rule.
            string gamertag = picker.GetSelectedGamertag()!;
            if (string.IsNullOrWhiteSpace(gamertag)) return;

            try {
                await _voipCommunitiesApi.AgregarMiembroComunidadAsync(community.Id, new AddVoipCommunityMemberRequest { Gamertag = gamertag });
                await MostrarMensajeVoipAsync("Usuario invitado", $"{gamertag} ya puede ver la comunidad.");
                // Reloads only when the invited-to community is the one open, so its view reflects
                // the new member.
                if (_currentCommunity?.Id == community.Id && !_currentCommunity.IsLocalDefault) {
                    await RecargarComunidadActualAsync();
                }
            }
            catch (Exception ex) {
                await MostrarMensajeVoipAsync("No se pudo invitar", ex.Message);
            }
        }
    }
}
