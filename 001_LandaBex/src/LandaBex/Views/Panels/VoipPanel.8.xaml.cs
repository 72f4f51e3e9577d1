/*
 * Handles the voice-chat page's guest invites, community member additions, community deletion and
 * icon selection. Each handler or dialog routine validates its input, awaits an API client and
 * reports back through a status text, a dialog or a field. Invite generation reads the nick, the
 * permanent flag and the minutes from the page, then shows the returned link and enables copying.
 * The nested user picker builds its own controls, loads registered users once and filters them as
 * the user types. The add-member dialog reads the chosen gamertag only after the primary button is
 * accepted, and icon picking returns the file as Base64 plus a content type, which the click
 * handler copies into the page's icon fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text.Json;
using System.Threading.Tasks;
using LandaBex.Services.Api;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        private async void GenerateInviteButton_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional Trim turns missing text into null, which the next check rejects
            // the same way as blank input.
            var nickname = nickBox.Text?.Trim();
            if (string.IsNullOrWhiteSpace(nickname))
            {
                statusText.Text = "Indica un nick para el invitado.";
                statusText.Foreground = new SolidColorBrush(Colors.Orange);
                return;
            }

            // IsChecked is a nullable bool, so comparing it with true treats the indeterminate
            // state as not permanent.
            var permanent = permanentCheck.IsChecked == true;
            // Minutes stays null for permanent invites, and that null is what gets passed as the
            // duration.
            int? minutes = null;
            if (!permanent)
            {
                // Rejects non-numeric, zero and negative values: "15" becomes 15, while "0", "-5"
                // or "abc" stop here with a warning.
                if (!int.TryParse(minutesBox.Text?.Trim(), out var parsedMinutes) || parsedMinutes <= 0)
                {
                    statusText.Text = "La duración debe ser mayor que 0 minutos.";
                    statusText.Foreground = new SolidColorBrush(Colors.Orange);
                    return;
                }
                minutes = parsedMinutes;
            }

            // The button is disabled during the request so repeated clicks can't start a second
            // invite. The finally block re-enables it on every path, including the early return
            // for an empty URL.
            generateButton.IsEnabled = false;
            statusText.Text = "Generando invite...";
            statusText.Foreground = new SolidColorBrush(Colors.Gray);
            try
            {
                // When the channel has no Key, its Titulo is sent as the identifier instead.
                var invite = await _livekitApi.CrearInvitacionAsync(nickname, canal.Key ?? canal.Titulo, permanent, minutes);
                // A null result or a blank Url counts as failure, and the URL box and copy button
                // keep their previous state.
                if (invite == null || string.IsNullOrWhiteSpace(invite.Url))
                {
                    statusText.Text = "No se pudo generar el invite.";
                    statusText.Foreground = new SolidColorBrush(Colors.Red);
                    return;
                }

                urlBox.Text = invite.Url;
                urlBox.Visibility = Visibility.Visible;
                copyButton.IsEnabled = true;
                statusText.Text = permanent ? "Invite fijo generado." : "Invite temporal generado.";
                statusText.Foreground = new SolidColorBrush(Colors.LimeGreen);
            }
            catch (Exception ex)
            {
                // Exceptions from the call are shown with their message instead of propagating,
                // because an async void handler has no caller to catch them.
                statusText.Text = "Error generando invite: " + ex.Message;
                statusText.Foreground = new SolidColorBrush(Colors.Red);
            }
            finally
            {
                generateButton.IsEnabled = true;
            }
        }

        private sealed partial class UserSearchPicker
        {
            /// <summary>
            /// Builds the picker's controls in code, stacked in this order: an optional
            /// restricted-access warning, the description, the input row, the status line and the
            /// result list. The warning appears only when the community is invite-only, and a null
            /// community skips it.
            /// </summary>
            public void Build(VoipCommunitySidebarItem? community = null, Action? reloadCommunities = null)
            {
                var description = new TextBlock
                {
                    Text = "Busca y selecciona un usuario registrado por gamertag o nombre para añadirlo a la comunidad VoIP.",
                    TextWrapping = TextWrapping.Wrap
                };

                var memberGrid = new Grid
                {
                    ColumnSpacing = 10,
                    Margin = new Thickness(0, 4, 0, 4)
                };
                // The star column lets the input take the remaining width, while the auto column
                // sizes to whatever is placed in it.
                memberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                memberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                memberGrid.Children.Add(input);

                var panel = new StackPanel
                {
                    Spacing = 10,
                    Padding = new Thickness(4, 4, 4, 0)
                };
                if (community?.IsInviteOnlyJoin == true)
                {
                    panel.Children.Add(new TextBlock
                    {
                        Text = "Comunidad con acceso restringido: solo puede entrar quién esté añadido. Al añadir un gamertag se generará una invitación VoIP e irá al buzón; en la VC root se marcará como Invitado hasta que acepte.",
                        TextWrapping = TextWrapping.Wrap,
                        Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 193, 7))
                    });
                }
                panel.Children.Add(description);
                panel.Children.Add(memberGrid);
                panel.Children.Add(status);
                panel.Children.Add(results);
                Content = panel;

                // Handlers are attached once the controls are in place. Loading starts without
                // being awaited, so the picker's content is ready to show while users are fetched.
                input.TextChanged += Input_TextChanged;
                results.SelectionChanged += Results_SelectionChanged;

                _ = LoadUsersAsync();
            }

            private async Task LoadUsersAsync()
            {
                status.Text = "Cargando usuarios registrados...";
                status.Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 170, 170, 170));

                var result = await _authApi.ListarUsuariosAsync();
                if (result.IsSuccess && result.Data != null)
                {
                    // Keeps users that have a gamertag and convert to a row, then merges gamertags
                    // that differ only by case and keeps the first: "Alex" and "alex" become one
                    // row.
                    allUsers = result.Data
                        .Where(u => !string.IsNullOrWhiteSpace(u.Gamertag))
                        .Select(UserSearchRow.FromDto)
                        .Where(u => u != null)
                        .GroupBy(u => u!.Gamertag, StringComparer.OrdinalIgnoreCase)
                        .Select(g => g.First()!)
                        .ToList();

                    status.Text = allUsers.Count == 0
                        ? "No hay usuarios registrados disponibles."
                        : "Busca un usuario registrado y selecciónalo de la lista.";
                    status.Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 193, 7));
                    return;
                }

                // If the listing fails or returns no data, the search uses the users the members
                // dialog helper already knows.
                allUsers = VoipCommunityMembersDialogHelper.GetKnownUsers();
                status.Text = allUsers.Count == 0
                    ? "No se pudieron cargar usuarios registrados."
                    : "Busca un usuario registrado y selecciónalo de la lista.";
                status.Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 193, 7));
            }

            private void Input_TextChanged(object sender, TextChangedEventArgs e)
            {
                // Clearing Tag on every edit means a gamertag typed by hand, or one changed after
                // selection, is no longer marked as picked from the list.
                input.Tag = null;
                UpdateResults(input.Text);
            }

            private void UpdateResults(string? rawQuery)
            {
                var query = rawQuery?.Trim() ?? string.Empty;
                // Queries shorter than two characters after trimming hide the list: "a " trims to
                // "a" and shows the hint instead of results.
                if (query.Length < 2)
                {
                    results.ItemsSource = null;
                    results.Visibility = Visibility.Collapsed;
                    status.Text = "Escribe al menos 2 letras para buscar usuarios registrados.";
                    status.Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 170, 170, 170));
                    return;
                }

                // Each row's Matches decides the match, and at most the first 12 hits are shown,
                // in load order.
                var filtered = allUsers
                    .Where(x => x.Matches(query))
                    .Take(12)
                    .ToList();

                results.ItemsSource = filtered;
                results.Visibility = Visibility.Visible;

                if (filtered.Count == 0)
                {
                    status.Text = "No hay usuarios registrados que coincidan con esa busqueda.";
                    status.Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 118, 105));
                }
                else
                {
                    status.Text = $"{filtered.Count} resultado(s). Selecciona el usuario correcto.";
                    status.Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 170, 170, 170));
                }
            }

            private void Results_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                // A null or non-row selection, such as the cleared selection after ItemsSource is
                // replaced, returns without touching the input.
                if (results.SelectedItem is not UserSearchRow selected)
                    return;

                // Copies the chosen gamertag into the box and records it in Tag as the value
                // picked from the list.
                input.Text = selected.Gamertag;
                input.Tag = selected.Gamertag;
                status.Text = "Seleccionado: " + selected.Display;
                status.Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 82, 210, 146));
            }
        }

        /// <summary>
        /// Shows the picker in a dialog and adds the chosen gamertag to the community only after
        /// the primary button is accepted.
        /// </summary>
        private async Task MostrarInvitarUsuarioComunidadDialogAsync(VoipCommunitySidebarItem community)
        {
            var picker = new UserSearchPicker();
            picker.Build(community);

            var dialog = new ContentDialog
            {
                Title = "Gestión de comunidad",
                PrimaryButtonText = "Añadir usuario",
                CloseButtonText = "Cerrar",
                DefaultButton = ContentDialogButton.Primary,
                Content = picker.GetRoot(),
                XamlRoot = this.XamlRoot
            };
            // Cancelling the primary click keeps the dialog open while no gamertag is selected, so
            // the add below never runs with an empty value.
            dialog.PrimaryButtonClick += (_, args) =>
            {
                if (string.IsNullOrWhiteSpace(picker.GetSelectedGamertag()))
                    args.Cancel = true;
            };

            // Closing the dialog any other way returns a result other than Primary and ends
            // without an API call.
            if (await dialog.ShowAsync() != ContentDialogResult.Primary)
                return;

            var gamertag = picker.GetSelectedGamertag();
            try
            {
                var request = new AddVoipCommunityMemberRequest { Gamertag = gamertag };
                // Passing default as the cancellation token means the request can't be cancelled
                // from here.
                await _voipCommunitiesApi.AgregarMiembroComunidadAsync(community.Id, request, default);
            }
            catch (Exception ex)
            {
                // The error dialog opens only after the first one has closed, because WinUI allows
                // one open ContentDialog at a time.
                await new ContentDialog
                {
                    Title = "VoIP",
                    Content = "No se pudo añadir el usuario a la comunidad: " + ex.Message,
                    CloseButtonText = "OK",
                    XamlRoot = this.XamlRoot
                }.ShowAsync();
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

            var dialog = new ContentDialog
            {
                Title = "Miembros de comunidad",
                CloseButtonText = "Cerrar",
                Content = new Grid()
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
            await ReloadCommunitiesAsync();
        }

        private async void IconFileButton_Click(object sender, RoutedEventArgs e)
        {
            (string Base64, string ContentType, string FileName)? picked;
            // picked is declared before the try so it is still in scope after the catch returns on
            // picker errors.
            try
            {
                picked = await PickCommunityIconAsync();
                if (picked == null)
                    return;
            }
            catch (Exception ex)
            {
                // Exceptions from the picker, including the size-limit message, are shown in
                // iconInfo.
                iconInfo.Text = ex.Message;
                iconInfo.Foreground = new SolidColorBrush(Colors.OrangeRed);
                return;
            }

            iconBase64Box.Text = picked.Value.Base64;
            iconContentTypeBox.Text = picked.Value.ContentType;
            // Clearing the URL box leaves the picked file as the only icon source.
            imageUrlBox.Text = string.Empty;
            iconInfo.Text = "Icono seleccionado: " + picked.Value.FileName;
            iconInfo.Foreground = new SolidColorBrush(Colors.LightGray);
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
            var app = App.Current as App;
            var window = app?.MainWindow;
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
    }
}
