/*
 * Shows the community sidebar and the channel tree for the chat panel, and drives the create and
 * edit forms for communities. On startup the fixed default community is added and the server list
 * loads in the background. Picking a community resets the chat state. The tree is then rebuilt
 * either from a hard-coded layout or from server channel data. Both builders keep the three root
 * groups in shared fields and then reapply the latest rooms snapshot. While a text channel is
 * open, a cancellable background loop polls for messages every two seconds until it is stopped.
 */
using System.IO;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Pickers;
using LandaBex.Models;
using LandaBex.Models.Voip;
using LandaBex.Services.Api;
using System.Diagnostics;
using Windows.Media.SpeechSynthesis;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{

    /// <summary>
    /// Returns true only for a group node in a server community the user can manage. The type comes
    /// from the group title: "🎧 VOZ" gives "Voice" and "📝 TEXTO" gives "Text". "🛡 STAFF" or a
    /// "Canales" subgroup gives false.
    /// </summary>
    private bool CanCreateChannelFromNode(TreeViewNode? node, CanalInfo canal, out string channelType)
    {
        // An out parameter must be set on every path, so a refusal always leaves it empty.
        channelType = string.Empty;

        if (_currentCommunity == null ||
            _currentCommunity.IsLocalDefault ||
            !_currentCommunity.CanManage ||
            node == null ||
            canal.Tipo != CanalTipo.Grupo)
        {
            return false;
        }

        var titulo = canal.Titulo;

        // VOZ is tested before TEXTO, so a title that contains both words yields "Voice".
        if (titulo.Contains("VOZ", StringComparison.OrdinalIgnoreCase))
        {
            channelType = "Voice";
            return true;
        }

        if (titulo.Contains("TEXTO", StringComparison.OrdinalIgnoreCase))
        {
            channelType = "Text";
            return true;
        }

        return false;
    }
    /// <summary>
    /// Builds the nick from the counter's current value and then increments it. A counter of 7
    /// gives "invite_0007". The 0000 format only pads, so 12345 gives "invite_12345".
    /// </summary>
    private string GetNextInviteNick()
    {
        var nick = $"invite_{_inviteCounter:0000}";
        _inviteCounter++;
        return nick;
    }

    /// <summary>
    /// Expands every root and every second-level node. A third-level node is expanded only when its
    /// content's string form equals the selected channel's title. With no selection, only a node
    /// whose string form is null would match.
    /// </summary>
    private void ExpandirCanalSeleccionado()
    {
        foreach (TreeViewNode grupoPrincipal in TV_Canales.RootNodes)
        {
            grupoPrincipal.IsExpanded = true;

            foreach (TreeViewNode subgrupo in grupoPrincipal.Children)
            {
                subgrupo.IsExpanded = true;

                foreach (TreeViewNode canal in subgrupo.Children)
                {
                    if (canal.Content?.ToString() == _canalSeleccionado?.Titulo)
                    {
                        canal.IsExpanded = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the fixed tree for the default community. VOZ holds the Discusión and Juegos
    /// subgroups of voice rooms, STAFF holds Moderación, and TEXTO holds four text channels with
    /// ChannelIds 1 to 4.
    /// </summary>
    private void CargarCanales()
    {
        // Clearing first lets repeated calls replace the tree instead of appending a second copy.
        TV_Canales.RootNodes.Clear();

        // Sets the fixed header name. SeleccionarComunidadAsync writes the community name again
        // after calling this method.
        TB_OpenCommunityName.Text = "Inutil Inside";

        var vozNode = new TreeViewNode
        {
            Content = new CanalInfo("🎧 VOZ", CanalTipo.Grupo),
            IsExpanded = true
        };

        var discusionNode = new TreeViewNode
        {
            Content = new CanalInfo("💬 Discusión", CanalTipo.Grupo),
            IsExpanded = true
        };

        discusionNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("🍻 General", CanalTipo.Voz, key: "voz-general")
        });

        var juegosNode = new TreeViewNode
        {
            Content = new CanalInfo("🎮 Juegos", CanalTipo.Grupo),
            IsExpanded = true
        };

        juegosNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("🔪 CS2", CanalTipo.Voz, key: "voz-cs2")
        });
        juegosNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("🃏 Escoba", CanalTipo.Voz, key: "voz-escoba")
        });
        juegosNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("◼ Damas", CanalTipo.Voz, key: "voz-damas")
        });
        juegosNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("🎴 Mus 4P", CanalTipo.Voz, key: "voz-mus")
        });

        vozNode.Children.Add(discusionNode);
        vozNode.Children.Add(juegosNode);

        var staffNode = new TreeViewNode
        {
            Content = new CanalInfo("🛡 STAFF", CanalTipo.Grupo),
            IsExpanded = true
        };

        staffNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("🧙 Moderación", CanalTipo.Voz, key: "voz-moderacion")
        });

        var textoNode = new TreeViewNode
        {
            Content = new CanalInfo("📝 TEXTO", CanalTipo.Grupo),
            IsExpanded = true
        };

        textoNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("💬 General", CanalTipo.Texto, key: "general", id: 1)
        });

        textoNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("🎮 Juegos", CanalTipo.Texto, key: "juegos", id: 2)
        });

        textoNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("📢 Anuncios", CanalTipo.Texto, key: "anuncios", id: 3)
        });

        textoNode.Children.Add(new TreeViewNode
        {
            Content = new CanalInfo("🤪 Chorradas", CanalTipo.Texto, key: "chorradas", id: 4)
        });

        TV_Canales.RootNodes.Add(vozNode);
        TV_Canales.RootNodes.Add(staffNode);
        TV_Canales.RootNodes.Add(textoNode);

        // These fields are replaced on every rebuild, so they always point at the roots currently
        // in the tree.
        _vozNode = vozNode;
        _staffNode = staffNode;
        _textoNode = textoNode;

        // Applies the most recent rooms snapshot to the new nodes rather than waiting for a fresh
        // one.
        PintarSalasDesdeApi(_latestRoomsSnapshot);
    }


    /// <summary>
    /// Resets the sidebar to just the default community. The default has Id 0 and CanManage false,
    /// so the right-click menu and channel creation refuse it. The server load then starts without
    /// being awaited.
    /// </summary>
    private void InicializarComunidadesVoip()
    {
        _voipCommunities.Clear();

        var defaultCommunity = new VoipCommunitySidebarItem
        {
            Id = 0,
            Name = "Inutil Inside",
            IsLocalDefault = true,
            CanManage = false,
            Description = "Comunidad principal del launcher",
            ImageUrl = "ms-appx:///Assets/Square44x44Logo.scale-200.png",
            IconSource = new BitmapImage(new Uri("ms-appx:///Assets/Square44x44Logo.scale-200.png"))
        };

        _voipCommunities.Add(defaultCommunity);
        IC_Communities.ItemsSource = _voipCommunities;
        _currentCommunity = defaultCommunity;

        // The result is discarded; the load method reports its own failures in the status line.
        _ = CargarComunidadesServidorAsync();
    }

    /// <summary>
    /// Replaces every server entry in the sidebar and keeps the default entry first. It does
    /// nothing when the user is logged out or a load is already running. It also does nothing once
    /// a load has succeeded, unless forceReload is true.
    /// </summary>
    private async Task CargarComunidadesServidorAsync(bool forceReload = false)
    {
        if (!WinIU3_Dalletro_Launcher.Services.Info.Session.EstaLogueado)
            return;

        // A second caller returns at once instead of waiting for the running load to finish.
        if (_serverCommunitiesLoading)
            return;

        // The loaded flag is set only after a full success, so a failed load allows the next call
        // to try again.
        if (_serverCommunitiesLoaded && !forceReload)
            return;

        try
        {
            _serverCommunitiesLoading = true;

            var communities = await _voipCommunitiesApi.ObtenerComunidadesAsync();

            // ToList takes a snapshot, so the removals don't change the sequence being enumerated.
            foreach (var item in _voipCommunities
                         .Where(x => !x.IsLocalDefault)
                         .ToList())
            {
                _voipCommunities.Remove(item);
            }

            foreach (var community in communities)
            {
                // Each icon is awaited in turn, so the sidebar keeps the server's order and
                // entries appear one at a time.
                _voipCommunities.Add(await MapSidebarItemAsync(community));
            }

            _serverCommunitiesLoaded = true;
        }
        catch (Exception ex)
        {
            SetEstado("No se pudieron cargar comunidades VOIP", Microsoft.UI.Colors.OrangeRed);
            System.Diagnostics.Debug.WriteLine($"No se pudieron cargar comunidades VoIP: {ex.Message}");
        }
        finally
        {
            // Runs on success and on failure, so an exception can't leave later loads blocked.
            _serverCommunitiesLoading = false;
        }
    }

    /// <summary>
    /// Maps a room key to its page without regard to case: "VOZ-MUS" gives voip_mus.html. A null or
    /// any other key falls back to voip.html.
    /// </summary>
    private static string GetVoipHtmlForChannel(string? canal)
    {
        if (string.Equals(canal, "voz-mus", StringComparison.OrdinalIgnoreCase))
            return "voip_mus.html";

        if (string.Equals(canal, "voz-damas", StringComparison.OrdinalIgnoreCase))
            return "voip_damas.html";

        return "voip.html";
    }

    private async void CommunityButton_Click(object sender, RoutedEventArgs e)
    {
        // Only a Button whose Tag holds a sidebar item goes on; any other sender is ignored.
        if (sender is not Button { Tag: VoipCommunitySidebarItem community })
            return;

        await SeleccionarComunidadAsync(community);
    }

    private void CommunityButton_RightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        if (sender is not Button { Tag: VoipCommunitySidebarItem community })
            return;

        // The default community and communities the user can't manage get no context menu.
        if (community.IsLocalDefault || !community.CanManage)
            return;

        var menu = new MenuFlyout();

        var editItem = new MenuFlyoutItem
        {
            Text = "Editar comunidad"
        };
        // Each handler captures the community that was right-clicked, so the action applies to it
        // even if another community is selected later.
        editItem.Click += async (_, _) =>
        {
            await MostrarEditarComunidadDialogAsync(community);
        };
        menu.Items.Add(editItem);

        var addUserItem = new MenuFlyoutItem
        {
            Text = "Añadir usuario"
        };
        addUserItem.Click += async (_, _) =>
        {
            await MostrarInvitarUsuarioComunidadDialogAsync(community);
        };
        menu.Items.Add(addUserItem);

        var manageUsersItem = new MenuFlyoutItem
        {
            Text = "Gestionar usuarios"
        };
        manageUsersItem.Click += async (_, _) =>
        {
            await MostrarGestionMiembrosComunidadDialogAsync(community);
        };
        menu.Items.Add(manageUsersItem);

        // The menu opens at the pointer position relative to the button. Marking the event handled
        // stops it from bubbling to parents.
        menu.ShowAt((FrameworkElement)sender, e.GetPosition((UIElement)sender));
        e.Handled = true;
    }

    /// <summary>
    /// Clicking the community that is already open does nothing. The IsLocalDefault check lets a
    /// server community with Id 0 still be told apart from the default one.
    /// </summary>
    private async Task SeleccionarComunidadAsync(VoipCommunitySidebarItem community)
    {
        if (_currentCommunity?.Id == community.Id &&
            _currentCommunity.IsLocalDefault == community.IsLocalDefault)
        {
            return;
        }

        // Polling is stopped and the chat hidden before the switch, so no message check runs
        // against the community being left.
        StopPolling();
        OcultarChat();

        // Clears the selection and the open text channel id, so nothing from the old tree stays
        // selected once the tree is rebuilt.
        TV_Canales.SelectedItem = null;

        _currentTextChannelId = 0;
        _currentCommunity = community;
        TB_OpenCommunityName.Text = community.Name;

        if (community.IsLocalDefault)
        {
            CargarCanales();
            // CargarCanales writes its own fixed header text, so the community's name is restored
            // here.
            TB_OpenCommunityName.Text = community.Name;
            RepintarPresenciaActual();
            return;
        }

        // Server communities need their detail fetched before the tree can be built.
        try
        {
            var detail = await _voipCommunitiesApi.ObtenerComunidadAsync(community.Id);
            if (detail == null || !ReferenceEquals(_currentCommunity, community))
                return;

            CargarCanalesComunidad(detail);
            RepintarPresenciaActual();
        }
        catch (Exception ex)
        {
            // Failures appear in the status line. This method is reached from an async void
            // handler, so a thrown exception would not reach any caller.
            SetEstado($"No se pudo abrir {community.Name}", Microsoft.UI.Colors.OrangeRed);
            Debug.WriteLine($"No se pudo abrir comunidad VoIP: {ex.Message}");
        }
    }

    /// <summary>
    /// Builds the same three roots from server data. Private channels of any type go under STAFF,
    /// public text channels under TEXTO, and every other channel under VOZ.
    /// </summary>
    private void CargarCanalesComunidad(VoipCommunityDetailDto community)
    {
        TV_Canales.RootNodes.Clear();

        TB_OpenCommunityName.Text = community.Name;

        var vozNode = CrearGrupoRaiz("🎧 VOZ");
        var staffNode = CrearGrupoRaiz("🛡 STAFF");
        var textoNode = CrearGrupoRaiz("📝 TEXTO");

        var vozPublicaNode = CrearGrupo("Canales");
        var vozPrivadaNode = CrearGrupo("Canales");
        var textoPublicaNode = CrearGrupo("Canales");

        // Channels are sorted by SortOrder, and channels with equal SortOrder are sorted by name.
        var channels = community.Channels
            .OrderBy(x => x.SortOrder)
            .ThenBy(x => x.Name);

        foreach (var channel in channels)
        {
            // A blank or whitespace icon falls back to a default; otherwise the icon is trimmed.
            // Icon "  🎲 " with name "Rol" gives the title "🎲 Rol".
            var icono = string.IsNullOrWhiteSpace(channel.Icon)
                ? GetDefaultChannelIcon(channel)
                : channel.Icon.Trim();

            // Only a type equal to "Text", in any case, counts as text. "Video", for example, is
            // placed as a voice channel.
            var tipo = channel.Type.Equals("Text", StringComparison.OrdinalIgnoreCase)
                ? CanalTipo.Texto
                : CanalTipo.Voz;

            var node = new TreeViewNode
            {
                Content = new CanalInfo(
                    $"{icono} {channel.Name}",
                    tipo,
                    key: channel.RoomKey,
                    id: channel.Id,
                    canManage: channel.CanManage)
            };

            // IsPrivate is tested first, so a private text channel ends up under STAFF rather than
            // TEXTO.
            if (channel.IsPrivate)
            {
                vozPrivadaNode.Children.Add(node);
            }
            else if (tipo == CanalTipo.Texto)
            {
                textoPublicaNode.Children.Add(node);
            }
            else
            {
                vozPublicaNode.Children.Add(node);
            }
        }

        // An empty list gets a placeholder row of the Grupo type, like a header, rather than a Voz
        // or Texto entry.
        if (vozPublicaNode.Children.Count == 0)
        {
            vozPublicaNode.Children.Add(new TreeViewNode
            {
                Content = new CanalInfo("Sin canales", CanalTipo.Grupo)
            });
        }

        if (vozPrivadaNode.Children.Count == 0)
        {
            vozPrivadaNode.Children.Add(new TreeViewNode
            {
                Content = new CanalInfo("Sin canales privados", CanalTipo.Grupo)
            });
        }

        if (textoPublicaNode.Children.Count == 0)
        {
            textoPublicaNode.Children.Add(new TreeViewNode
            {
                Content = new CanalInfo("Sin canales", CanalTipo.Grupo)
            });
        }

        vozNode.Children.Add(vozPublicaNode);
        // The STAFF root is filled only from the private list built above.
        staffNode.Children.Add(vozPrivadaNode); // privados en STAFF
        textoNode.Children.Add(textoPublicaNode);

        _vozNode = vozNode;
        _staffNode = staffNode;
        _textoNode = textoNode;

        TV_Canales.RootNodes.Add(vozNode);
        TV_Canales.RootNodes.Add(staffNode);
        TV_Canales.RootNodes.Add(textoNode);

        PintarSalasDesdeApi(_latestRoomsSnapshot);
    }

    /// <summary>
    /// Returns an expanded node with the Grupo type; CrearGrupo below builds the same shape for
    /// subgroups.
    /// </summary>
    private static TreeViewNode CrearGrupoRaiz(string titulo)
    {
        return new TreeViewNode
        {
            Content = new CanalInfo(titulo, CanalTipo.Grupo),
            IsExpanded = true
        };
    }

    private static TreeViewNode CrearGrupo(string titulo)
    {
        return new TreeViewNode
        {
            Content = new CanalInfo(titulo, CanalTipo.Grupo),
            IsExpanded = true
        };
    }

    /// <summary>
    /// Private channels always get the shield. Otherwise text channels get the speech bubble and
    /// all other types get the headphones.
    /// </summary>
    private static string GetDefaultChannelIcon(VoipChannelDto channel)
    {
        if (channel.IsPrivate)
            return "🛡";

        return channel.Type.Equals("Text", StringComparison.OrdinalIgnoreCase)
            ? "💬"
            : "🎧";
    }
    /// <summary>
    /// Checks that the user is logged in before opening the create form; a logged-out user only
    /// sees a message.
    /// </summary>
    private async void BTN_AddCommunity_Click(object sender, RoutedEventArgs e)
    {
        if (!WinIU3_Dalletro_Launcher.Services.Info.Session.EstaLogueado)
        {
            await MostrarMensajeVoipAsync(
                "Inicia sesion",
                "Necesitas iniciar sesion en el launcher para crear una comunidad.");
            return;
        }

        await MostrarCrearComunidadDialogAsync();
    }

    /// <summary>
    /// Fetches the registered users once, drops blank gamertags and sorts by gamertag ignoring
    /// case. All later filtering runs in memory on every keystroke. The chosen row is kept in the
    /// input's Tag for the caller to read through the returned picker.
    /// </summary>
    private async Task<UserSearchPicker> CrearBuscadorUsuariosAsync()
    {
        var remoteUsers = await _usuarioApiClient.ObtenerGamertagComunidadAsync();

        var allUsers = remoteUsers
            .Where(x => !string.IsNullOrWhiteSpace(x.gamertag))
            .Select(x => new UserSearchRow(x))
            .OrderBy(x => x.Gamertag, StringComparer.OrdinalIgnoreCase)
            .ToList();

        TextBox input = new()
        {
            PlaceholderText = "Buscar por gamertag o comunidad",
            MaxLength = 80
        };

        // The hint tells apart an empty user list from one that is waiting for at least two
        // letters.
        TextBlock status = new()
        {
            Text = allUsers.Count == 0
                ? "No se pudieron cargar usuarios registrados."
                : $"Escribe al menos 2 letras para buscar usuarios registrados.",
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 170, 170, 170)),
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap
        };

        ListView results = new()
        {
            MaxHeight = 224,
            SelectionMode = ListViewSelectionMode.Single,
            Visibility = Visibility.Collapsed,
            ItemTemplate = CreateUserSearchTemplate()
        };

        input.TextChanged += (_, _) => RefreshUserSearchResults(input.Text);
        // When a row is picked, its gamertag fills the input and goes into the input's Tag,
        // the list closes and the status shows the row's community.
        results.SelectionChanged += (_, _) =>
        {
            if (results.SelectedItem is not UserSearchRow row)
                return;

            input.Text = row.Gamertag;
            input.Tag = row.Gamertag;
            results.Visibility = Visibility.Collapsed;
            status.Text = $"Creador: {row.ComunidadDisplay}";
        };

        StackPanel content = new() { Spacing = 10 };
        content.Children.Add(new TextBlock
        {
            Text = "Buscar usuario registrado",
            FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.White)
        });
        content.Children.Add(input);
        content.Children.Add(results);
        content.Children.Add(status);

        // Local function that captures allUsers and results. Input "a" hides the list. Input "ab"
        // keeps users whose gamertag or community contains it, ignoring case, and the list stays
        // hidden when nothing matches.
        void RefreshUserSearchResults(string? query)
        {
            // A null query is treated as empty, so it only hides the list.
            var text = query?.Trim() ?? string.Empty;

            if (text.Length < 2)
            {
                results.ItemsSource = null;
                results.Visibility = Visibility.Collapsed;
                return;
            }

            var matches = allUsers
                .Where(x => x.Gamertag.Contains(text, StringComparison.OrdinalIgnoreCase) ||
                            (x.ComunidadDisplay?.Contains(text, StringComparison.OrdinalIgnoreCase) ?? false))
                .ToList();

            results.ItemsSource = matches;
            results.Visibility = matches.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        return new UserSearchPicker(content, input, results);
    }

    /// <summary>
    /// Parses the XAML template at runtime on every call. Its bindings use the Initial, Gamertag
    /// and ComunidadDisplay members of each row.
    /// </summary>
    private static DataTemplate CreateUserSearchTemplate()
    {
        return (DataTemplate)Microsoft.UI.Xaml.Markup.XamlReader.Load("""
                                                                      <DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
                                                                          <Grid MinHeight="56" Padding="10,8" ColumnSpacing="10">
                                                                              <Grid.ColumnDefinitions>
                                                                                  <ColumnDefinition Width="36" />
                                                                                  <ColumnDefinition Width="*" />
                                                                              </Grid.ColumnDefinitions>
                                                                              <Border Width="32" Height="32" CornerRadius="16" Background="#3F4B3F" VerticalAlignment="Center">
                                                                                  <TextBlock Text="{Binding Initial}"
                                                                                             HorizontalAlignment="Center"
                                                                                             VerticalAlignment="Center"
                                                                                             FontWeight="SemiBold"
                                                                                             Foreground="#B7FF7A" />
                                                                              </Border>
                                                                              <StackPanel Grid.Column="1" Spacing="2" VerticalAlignment="Center">
                                                                                  <TextBlock Text="{Binding Gamertag}"
                                                                                             Foreground="White"
                                                                                             FontWeight="SemiBold"
                                                                                             TextTrimming="CharacterEllipsis" />
                                                                                  <TextBlock Text="{Binding ComunidadDisplay}"
                                                                                             Foreground="#A8A8A8"
                                                                                             FontSize="12"
                                                                                             TextTrimming="CharacterEllipsis" />
                                                                              </StackPanel>
                                                                          </Grid>
                                                                      </DataTemplate>
                                                                      """);
    }

    /// <summary>
    /// Does nothing for the default community or a null detail. Exceptions from the fetch are not
    /// caught here and reach the caller.
    /// </summary>
    private async Task RecargarComunidadActualAsync()
    {
        if (_currentCommunity == null || _currentCommunity.IsLocalDefault)
            return;

        var community = _currentCommunity;
        var detail = await _voipCommunitiesApi.ObtenerComunidadAsync(community.Id);
        if (detail == null || !ReferenceEquals(_currentCommunity, community))
            return;

        CargarCanalesComunidad(detail);
    }

    /// <summary>
    /// Copies the list DTO onto a sidebar item, awaiting the icon image so the item is complete
    /// when it is added.
    /// </summary>
    private static async Task<VoipCommunitySidebarItem> MapSidebarItemAsync(VoipCommunityListDto community)
    {
        return new VoipCommunitySidebarItem
        {
            Id = community.Id,
            Name = community.Name,
            Description = community.Description,
            ImageUrl = community.ImageUrl,
            IconBase64 = community.IconBase64,
            IconContentType = community.IconContentType,
            IconSource = await BuildCommunityIconSourceAsync(community),
            IsPrivate = community.IsPrivate,
            CanManage = community.CanManage
        };
    }
    /// <summary>
    /// Builds the form shared by create and edit, with null inputs shown as empty boxes. The
    /// returned tuple gives callers the controls so they can read values after the dialog closes.
    /// The two hidden boxes carry the picked icon's base64 and content type.
    /// </summary>
    private static (StackPanel Content, TextBox NameBox, TextBox DescBox, TextBox ImageUrlBox, TextBox IconBase64Box, TextBox IconContentTypeBox, CheckBox PrivateBox) CrearFormularioComunidad(
        string? name = null,
        string? description = null,
        string? imageUrl = null,
        string? iconBase64 = null,
        string? iconContentType = null,
        bool isPrivate = false)
    {
        var nameBox = new TextBox
        {
            Header = "Nombre",
            PlaceholderText = "Nombre de la comunidad",
            Text = name ?? string.Empty,
            MaxLength = 80
        };

        var descBox = new TextBox
        {
            Header = "Descripción",
            PlaceholderText = "Una frase corta sobre la comunidad",
            Text = description ?? string.Empty,
            MaxLength = 500,
            AcceptsReturn = true,
            TextWrapping = TextWrapping.Wrap,
            MinHeight = 90
        };

        var imageUrlBox = new TextBox
        {
            Header = "Icono por URL",
            PlaceholderText = "https://.../icono.png (opcional si eliges archivo)",
            Text = imageUrl ?? string.Empty,
            MaxLength = 1000
        };

        var iconBase64Box = new TextBox
        {
            Text = iconBase64 ?? string.Empty,
            Visibility = Visibility.Collapsed
        };

        var iconContentTypeBox = new TextBox
        {
            Text = iconContentType ?? string.Empty,
            Visibility = Visibility.Collapsed
        };

        var iconInfo = new TextBlock
        {
            Text = string.IsNullOrWhiteSpace(iconBase64)
                ? "Sin icono guardado en BBDD"
                : "Icono guardado en BBDD",
            Foreground = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.LightGray),
            FontSize = 12
        };

        var pickIconButton = new Button
        {
            Content = "Elegir icono local",
            HorizontalAlignment = HorizontalAlignment.Left
        };

        // Picking a file copies it to a temp file with a unique name and converts that file to
        // bytes. It stores the base64 and content type in the hidden boxes and clears the URL box,
        // so the picked file takes the URL's place.
        pickIconButton.Click += async (_, _) =>
        {
            string? stagedPath = null;

            try
            {
                var picker = new FileOpenPicker();

                // In a desktop WinUI app the picker must be tied to the main window's handle
                // before it can open.
                var hwnd = WinRT.Interop.WindowNative.GetWindowHandle(App.MainAppWindow);
                WinRT.Interop.InitializeWithWindow.Initialize(picker, hwnd);

                picker.ViewMode = PickerViewMode.Thumbnail;
                picker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
                picker.FileTypeFilter.Add(".png");
                picker.FileTypeFilter.Add(".jpg");
                picker.FileTypeFilter.Add(".jpeg");
                picker.FileTypeFilter.Add(".webp");
                picker.FileTypeFilter.Add(".ico");

                var file = await picker.PickSingleFileAsync();
                if (file is null)
                    return;

                var ext = Path.GetExtension(file.Path).ToLowerInvariant();

                // The filter already limits extensions to these five; any other value is staged as
                // .png.
                var stageExt = ext is ".png" or ".jpg" or ".jpeg" or ".webp" or ".ico"
                    ? ext
                    : ".png";

                stagedPath = Path.Combine(
                    Path.GetTempPath(),
                    $"inutil_voip_icon_{Guid.NewGuid():N}{stageExt}");

                await using (var src = File.OpenRead(file.Path))
                await using (var dst = File.Create(stagedPath))
                {
                    await src.CopyToAsync(dst);
                }

                var bytes = await Host.VoipCommunityIconHost.ReadImageBytesForDbAsync(stagedPath);

                iconBase64Box.Text = Convert.ToBase64String(bytes);
                // The stored bytes are always PNG after conversion, so the content type is PNG.
                iconContentTypeBox.Text = GetIconContentType(".png");

                imageUrlBox.Text = string.Empty;
                iconInfo.Text = $"Listo: icono convertido a 128x128 PNG ({bytes.Length} bytes)";
            }
            catch (Exception ex)
            {
                // Any failure during picking, copying or conversion is shown in a dialog on the
                // form's own XamlRoot.
                await new ContentDialog
                {
                    Title = "No se pudo preparar el icono",
                    Content = ex.Message,
                    CloseButtonText = "Vale",
                    XamlRoot = iconInfo.XamlRoot
                }.ShowAsync();
            }
            finally
            {
                if (stagedPath != null)
                {
                    try { File.Delete(stagedPath); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                }
            }
        };

        var privateCheck = new CheckBox
        {
            Content = "Comunidad privada",
            IsChecked = isPrivate
        };

        var content = new StackPanel
        {
            Spacing = 12,
            MinWidth = 420
        };

        content.Children.Add(nameBox);
        content.Children.Add(descBox);
        content.Children.Add(imageUrlBox);
        content.Children.Add(pickIconButton);
        content.Children.Add(iconInfo);
        content.Children.Add(iconBase64Box);
        content.Children.Add(iconContentTypeBox);
        content.Children.Add(privateCheck);

        return (content, nameBox, descBox, imageUrlBox, iconBase64Box, iconContentTypeBox, privateCheck);
    }

    /// <summary>
    /// Matching ignores case, so ".JPG" gives image/jpeg. A null or unknown extension gives
    /// image/png.
    /// </summary>
    private static string GetIconContentType(string? extension)
        => extension?.ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => "image/jpeg",
            ".webp" => "image/webp",
            ".ico" => "image/x-icon",
            _ => "image/png"
        };

    /// <summary>
    /// "  hola " gives "hola". Whitespace-only input and null both give null.
    /// </summary>
    private static string? CleanText(string? value)
    {
        var trimmed = value?.Trim();
        return string.IsNullOrWhiteSpace(trimmed) ? null : trimmed;
    }

    /// <summary>
    /// Cancels the loop, frees the token source and clears the field. A second call finds null and
    /// does nothing.
    /// </summary>
    private void StopPolling()
    {
        if (_pollingCts != null)
        {
            _pollingCts.Cancel();
            _pollingCts.Dispose();
            _pollingCts = null;
        }
    }

    /// <summary>
    /// The token is copied into a local, so the loop keeps its own token even after the field is
    /// cleared or replaced.
    /// </summary>
    private void StartPolling()
    {
        _pollingCts = new CancellationTokenSource();
        var token = _pollingCts.Token;

        _ = Task.Run(async () =>
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Cancelling during the two-second wait throws TaskCanceledException, which
                    // ends the loop. Each message check runs only after a full wait.
                    await Task.Delay(2000, token);
                    await CheckForNewMessagesAsync(token);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
                catch (Exception)
                {
                    // A failed check is retried on the next cycle.
                }
            }
        }, token);
    }
}
