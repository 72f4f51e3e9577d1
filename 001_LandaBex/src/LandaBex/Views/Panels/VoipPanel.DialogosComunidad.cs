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
using LandaBex.Views.Popups;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.Storage.Pickers;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;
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

        /// <summary>
        /// Opens the members dialog on this page's XamlRoot, with size limits raised above the
        /// defaults.
        /// </summary>
        private async Task MostrarGestionMiembrosComunidadDialogAsync(VoipCommunitySidebarItem community)
        {
            async Task<List<VoipCommunityMemberDto>> loadMembersAsync() =>
                await _voipCommunitiesApi.ObtenerMiembrosComunidadAsync(community.Id);

            async Task addMemberAsync(string gamertag) =>
                await _voipCommunitiesApi.AgregarMiembroComunidadAsync(community.Id, new AddVoipCommunityMemberRequest { Gamertag = gamertag });

            async Task removeMemberAsync(long userId) =>
                await _voipCommunitiesApi.QuitarMiembroComunidadAsync(community.Id, userId);

            var dialog = new VoipCommunityUsersPopup(community.Name, await _usuarioApiClient.ObtenerGamertagComunidadAsync(), loadMembersAsync, addMemberAsync, removeMemberAsync)
            {
                Title = "Miembros de comunidad",
                CloseButtonText = "Cerrar",
            };
            // XamlRoot has to be set before ShowAsync, or WinUI 3 has no tree to place the dialog
            // in.
            dialog.XamlRoot = this.XamlRoot;
            // Setting these keys in the dialog's own resources lifts the default size caps for
            // this dialog only, up to 2000 pixels each way.
            dialog.Resources["ContentDialogMaxWidth"] = 2000.0;
            dialog.Resources["ContentDialogMaxHeight"] = 2000.0;

            await dialog.ShowAsync();
        }

        private async Task BorrarComunidadAsync(VoipCommunitySidebarItem community)
        {
            // DefaultButton is Close, so pressing Enter chooses Cancelar and deletion needs an
            // explicit click on Borrar.
            var dialog = new ContentDialog
            {
                Title = "Confirmar borrado",
                Content = $"¿Seguro que quieres borrar la comunidad \"{community.Name}\"?",
                PrimaryButtonText = "Borrar",
                CloseButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = this.XamlRoot
            };

            // The flag records the choice because Hide makes ShowAsync complete with
            // ContentDialogResult.None, so the returned result can't tell Borrar from Cancelar.
            var deleteRequested = false;
            dialog.PrimaryButtonClick += (_, _) =>
            {
                deleteRequested = true;
                dialog.Hide();
            };

            await dialog.ShowAsync();
            if (!deleteRequested)
                return;

            // The API reports success as a bool. On false the community list is left unchanged and
            // an error dialog is shown instead.
            var ok = await _voipCommunitiesApi.BorrarComunidadAsync(community.Id);
            if (!ok)
            {
                await new ContentDialog
                {
                    Title = "VoIP",
                    Content = "No se pudo borrar la comunidad.",
                    CloseButtonText = "OK",
                    XamlRoot = this.XamlRoot
                }.ShowAsync();
                return;
            }

            // The list reloads only after a confirmed deletion, so the sidebar drops the removed
            // community.
            await CargarComunidadesServidorAsync(forceReload: true);
        }

        private static async Task<(string Base64, string ContentType, string FileName)?> PickCommunityIconAsync()
        {
            var picker = new FileOpenPicker
            {
                SuggestedStartLocation = PickerLocationId.PicturesLibrary
            };
            picker.FileTypeFilter.Add(".png");
            picker.FileTypeFilter.Add(".jpg");
            picker.FileTypeFilter.Add(".jpeg");
            picker.FileTypeFilter.Add(".webp");
            picker.FileTypeFilter.Add(".gif");
            picker.FileTypeFilter.Add(".bmp");
            picker.FileTypeFilter.Add(".svg");

            // In a WinUI 3 desktop app the picker must be tied to a window handle. Without a main
            // window it can't be shown, so this throws.
            var window = App.MainAppWindow;
            if (window == null)
                throw new InvalidOperationException("No se pudo abrir el selector de archivos.");

            var initWindowId = WinRT.Interop.WindowNative.GetWindowHandle(window);
            // Attaches the picker to the main window's HWND. This must happen before
            // PickSingleFileAsync.
            WinRT.Interop.InitializeWithWindow.Initialize(picker, initWindowId);

            var file = await picker.PickSingleFileAsync();
            // Cancelling the picker returns null, which the caller treats as no change.
            if (file == null)
                return null;

            var props = await file.GetBasicPropertiesAsync();
            // The limit is 2 × 1024 × 1024 = 2,097,152 bytes, so an empty file and a 3 MB image
            // both throw. Base64 grows the data by about a third, so the largest accepted icon
            // becomes roughly 2.8 million characters.
            if (props.Size <= 0 || props.Size > 2 * 1024 * 1024)
                throw new InvalidOperationException("El icono debe pesar entre 1 byte y 2 MB.");

            var bytes = await FileIO.ReadBufferAsync(file);
            var array = bytes.ToArray();
            var base64 = Convert.ToBase64String(array);

            // The extension is lowercased before matching, so ".PNG" maps to image/png. Any
            // extension outside the list falls back to application/octet-stream.
            var contentType = file.FileType?.ToLowerInvariant() switch
            {
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".webp" => "image/webp",
                ".gif" => "image/gif",
                ".bmp" => "image/bmp",
                ".svg" => "image/svg+xml",
                _ => "application/octet-stream"
            };

            return (base64, contentType, file.Name);
        }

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
                    // The duration is sent in minutes, and text that won't parse falls back to 60;
                    // a fixed invite sends none. When the channel has no Key, its Titulo is sent.
                    var response = await _livekitApi.CrearInvitacionAsync(
                        nickBox.Text,
                        canal.Key ?? canal.Titulo,
                        permanentCheck.IsChecked == true,
                        int.TryParse(minutesBox.Text, out var parsedMinutes) ? parsedMinutes : 60);

                    // A null result or a blank Url counts as failure.
                    if (response != null && !string.IsNullOrWhiteSpace(response.Url))
                    {
                        urlBox.Text = response.Url;
                        urlBox.Visibility = Visibility.Visible;
                        copyButton.IsEnabled = true;
                        statusText.Text = "Invite generado correctamente.";
                    }
                    else
                    {
                        statusText.Text = "No se pudo generar el invite.";
                    }
                }
                catch (Exception ex)
                {
                    // The exception details go only to the log, and the user sees the generic message.
                    System.Diagnostics.Trace.WriteLine("[VOIP]: Error generando invite. " + ex);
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
    }
}
