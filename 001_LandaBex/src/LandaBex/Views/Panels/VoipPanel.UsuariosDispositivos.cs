/*
 * Connects the voice-chat panel to its embedded web page. Volume and mute changes for a user are
 * pushed into the page as JavaScript calls through ExecJsAsync. Cached presence lists fill the
 * channel tree. A right-tap on a user name builds a card that edits that user's entry in the
 * shared _voipConfig, saves it and sends it to the page. The arcade catalog loads once: first the
 * list of consoles, then the games of the first console, with status text sent to the page at each
 * step.
 */
using LandaBex.Helpers.Voip;
using LandaBex.Models;
using LandaBex.Models.Voip;
using LandaBex.Services.Calmezo;
using LandaBex.Models.ChatMessages;
using Microsoft.UI;
using NAudio.CoreAudioApi;
using System.Diagnostics;
using LibreHardwareMonitor.Hardware.Memory;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using NAudio.Wave;
using NvAPIWrapper;
using System.Collections.Concurrent;
using System.Runtime.InteropServices.JavaScript;
using System.Text.Json;
using Windows.UI;
using WinIU3_Dalletro_Launcher.Services.Api;
using Windows.Storage.Pickers;
using WinUIEx;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
    // =========================================================
    // APLICAR EN HTML/WEB
    // =========================================================
    private async Task AplicarVolumenHtml(
        string identity,
        ParticipantSettings participant)
    {
        // Invariant culture makes 0.75 come out as "0.75" and not "0,75" under a comma-decimal
        // locale, where the comma would split one JavaScript argument into two.
        string mic =
            participant.MicVolume.ToString(
                System.Globalization.CultureInfo.InvariantCulture);

        string screen =
            participant.ScreenVolume.ToString(
                System.Globalization.CultureInfo.InvariantCulture);

        // Lowercase literals are needed because bool.ToString gives "True", which is not a
        // JavaScript boolean.
        string muted =
            participant.Muted ? "true" : "false";

        // Only the identity is escaped and quoted; the other three values go in raw as literals,
        // so a call looks like lkUpdateParticipantVolume("ana", 0.5, 1, false).
        await ExecJsAsync($@"    window.lkUpdateParticipantVolume(
        ""{EscapeJs(identity)}"",
        {mic},
        {screen},
        {muted}
    );");
    }

    // =========================================================
    // HELPERS
    // =========================================================

    private static string EscapeJs(string s)
    {
        // Null becomes an empty string. Backslashes are doubled first so that the backslashes
        // added for quotes are not doubled again; for example a"b becomes a\"b.
        return (s ?? "")
            .Replace("\\", "\\\\")
            .Replace("\"", "\\\"")
            .Replace("'", "\\'");
    }

    /// <summary>
    /// Looks the user up by exact identity and returns the instance stored in the list, so callers
    /// change the config directly. An unknown identity gets a new entry at full mic and screen
    /// volume, unmuted.
    /// </summary>
    private ParticipantSettings GetOrCreateParticipant(VoipConfig config, string identity)
    {
        var participant = config.Participants
            .FirstOrDefault(x => x.Identity == identity);

        if (participant != null)
            return participant;

        participant = new ParticipantSettings
        {
            Identity = identity,
            MicVolume = 1.0,
            ScreenVolume = 1.0,
            Muted = false
        };

        // The new entry is only added to the list here; it reaches disk when a handler in the card
        // calls VoipConfigHelper.Save.
        config.Participants.Add(participant);

        return participant;
    }


    public Task GetParticipantsAsync()
    {
        // The guard skips the call when the page has not defined lkGetParticipants. Nothing is
        // returned here, so any result must come back from the page on its own.
        return ExecJsAsync("window.lkGetParticipants && window.lkGetParticipants();");
    }


    /// <summary>
    /// Does nothing when the presence cache has no entry for the channel. Otherwise every tree node
    /// whose key matches gets the cached users synced under it and is passed to ExpandNodeChain.
    /// </summary>
    private void MostrarUsuariosDesdeCache(string canalKey)
    {
        if (!_presenceCache.TryGetValue(canalKey, out var usuarios))
            return;

        foreach (var item in EnumerarNodosCanal())
        {
            // Ordinal comparison, so keys must match exactly, including case.
            if (!string.Equals(item.canal.Key, canalKey, StringComparison.Ordinal))
                continue;

            SincronizarUsuariosCanal(item.node, usuarios, "🎧");
            ExpandNodeChain(item.node);
        }
    }

    // Creamos este Flyout solo cuando se pide, para mantener limpio el DataTemplate
    private Flyout CrearMenuUsuario(string identity)
    {
        // Unlike GetOrCreateParticipant, an identity not already in the config gets an empty
        // Flyout and no new entry.
        var participante = _voipConfig.Participants.FirstOrDefault(x => x.Identity == identity);
        if (participante == null) return new Flyout();

        var panel = new StackPanel { Orientation = Orientation.Vertical, Spacing = 10, Padding = new Thickness(12), Width = 240 };

       // Mute
        var chk = new CheckBox
        {
            Content = "Silenciar",
            IsChecked = participante.Muted
        };
        // Both handlers change the shared config object and then push all three values to the
        // page. Nothing is saved to settings from this menu.
        chk.Checked += async (_, __) => { participante.Muted = true; await ActualizarVolumenParticipanteAsync(identity, participante.MicVolume, participante.ScreenVolume,participante.Muted); };
        chk.Unchecked += async (_, __) => { participante.Muted = false; await ActualizarVolumenParticipanteAsync(identity, participante.MicVolume, participante.ScreenVolume,participante.Muted); };
        panel.Children.Add(chk);

        // Slider de volumen
        var tbVol = new TextBlock { Text = $"Volumen: {(int)(participante.MicVolume * 100)}%", Opacity = 0.9 };
        panel.Children.Add(tbVol);

        // This slider works in percent (0–100) while MicVolume runs from 0 to 1, so a volume of
        // 0.8 starts the slider at 80.
        var slider = new Slider { Minimum = 0, Maximum = 100, Value = participante.MicVolume * 100, Width = 220 };
        slider.ValueChanged += async (_, e) =>
        {
            // A value of 35 becomes 0.35. Only the mic volume changes; the screen volume is passed
            // through as it is.
            double nuevoVol = e.NewValue / 100.0;
            participante.MicVolume = nuevoVol;
            tbVol.Text = $"Volumen: {(int)e.NewValue}%"; // Usamos e.NewValue que es seguro
            await ActualizarVolumenParticipanteAsync(identity, participante.MicVolume, participante.ScreenVolume, participante.Muted);
        };
        panel.Children.Add(slider);

        // Botón nudge
        var btnNudge = new Button { Content = "Dar un toque 🔔", HorizontalAlignment = HorizontalAlignment.Stretch };
        btnNudge.Click += async (_, __) =>
        {
            // JSON serialization yields a quoted, escaped JavaScript string literal, so ana
            // becomes "ana" with the quotes included.
            var safeUsername = System.Text.Json.JsonSerializer.Serialize(identity);

            await ExecJsAsync(
                "window.lkSendNudge && window.lkSendNudge(" + safeUsername + ");"
            );
        };
        panel.Children.Add(btnNudge);


        // The flyout is returned without being shown; the caller picks the anchor.
        var flyout = new Flyout
        {
            Content = panel,
            Placement = FlyoutPlacementMode.Right
        };

        return flyout;
    }

    // ---------------------------------------------------------
    // ЁЯЦ▒я╕П CLIC DERECHO: Individual (Robo-Araф─▒a sin Binding)
    // ---------------------------------------------------------
    private void TV_User_RightTapped(object sender, RightTappedRoutedEventArgs e)
    {
        e.Handled = true; // Evita que Windows click derecho transparente

        if (sender is not TextBlock tb) return;
        var raw = tb.Text ?? "";
        // The identity is the first space-separated word of the TextBlock's text, so "ana 🎧" gives
        // "ana".
        var identity = raw.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        // Text that is empty or only spaces opens no card.
        if (string.IsNullOrWhiteSpace(identity)) return;

        // Llamado de seguridad (No recibe variables de DataTemplate locas)
        MostrarFlyoutUsuario(tb, identity);
    }

    /// <summary>
    /// Builds a new card on every call. All of its handlers share one participant object from
    /// _voipConfig, so a change made with one control is seen by the others.
    /// </summary>
    private void MostrarFlyoutUsuario(FrameworkElement anchor, string identity)
    {
        var participant = GetOrCreateParticipant(_voipConfig, identity);

        // ЁЯЦМя╕П Cabecera visual con ideogram / letra inicial.
        var avatarClip = new Border
        {
            Width = 46,
            Height = 46,
            CornerRadius = new CornerRadius(23),
            Background = new ImageBrush
            {
                ImageSource = new BitmapImage(new Uri("https://launcher.example/avatars/" + identity + ".png")),
                Stretch = Microsoft.UI.Xaml.Media.Stretch.UniformToFill
            },
            Margin = new Thickness(0, 0, 12, 0)
        };

        var name = new TextBlock
        {
            Text = identity,
            FontSize = 16,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
        };

        var subtitle = new TextBlock
        {
            Text = "Audio remoto y notificación",
            FontSize = 12,
            Opacity = 0.72,
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
        };

        var identityStack = new StackPanel
        {
            Spacing = 2,
            VerticalAlignment = VerticalAlignment.Center,
            Children = { name, subtitle }
        };

        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 0,
            Margin = new Thickness(0, 0, 0, 14),
            Children = { avatarClip, identityStack }
        };

        // ЁЯФЗ Estado / mute
        var muteState = new TextBlock
        {
            Text = participant.Muted ? "Desactivado" : "Activo",
            FontSize = 12,
            Opacity = 0.8,
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
        };

        // On means muted, and the state label then reads "Desactivado".
        var muteToggle = new ToggleSwitch
        {
            Header = "Mute",
            IsOn = participant.Muted,
            Margin = new Thickness(0, 0, 0, 2)
        };

        // The star column holds the toggle and the auto column keeps the state text against the
        // right edge.
        var muteRow = new Grid { Margin = new Thickness(0, 0, 0, 12) };
        muteRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        muteRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        Grid.SetColumn(muteToggle, 0);
        Grid.SetColumn(muteState, 1);
        muteRow.Children.Add(muteToggle);
        muteRow.Children.Add(muteState);

        // ЁЯОЪя╕П Volumen mic
        var micLabel = new TextBlock
        {
            Text = $"Micrófono: {(int)Math.Round(participant.MicVolume * 100)}%",
            Margin = new Thickness(0, 0, 0, 4),
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
        };

        // This slider uses the 0–1 range of MicVolume directly, with no percent conversion.
        var micSlider = new Slider
        {
            Minimum = 0.0,
            Maximum = 1.0,
            StepFrequency = 0.05,
            SmallChange = 0.05,
            LargeChange = 0.1,
            Value = participant.MicVolume,
            Width = 250
        };

        // ЁЯФК Volumen screen share
        var screenLabel = new TextBlock
        {
            Text = $"Pantalla: {(int)Math.Round(participant.ScreenVolume * 100)}%",
            Margin = new Thickness(0, 10, 0, 4),
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
        };

        var screenSlider = new Slider
        {
            Minimum = 0.0,
            Maximum = 1.0,
            StepFrequency = 0.05,
            SmallChange = 0.05,
            LargeChange = 0.1,
            Value = participant.ScreenVolume,
            Width = 250
        };

        // ЁЯФЧ Eventos (logica local no bindings)
        muteToggle.Toggled += async (_, __) =>
        {
            // The model, label and saved settings are all updated before the page call is awaited,
            // so settings hold the new mute state whatever the page does.
            participant.Muted = muteToggle.IsOn;
            muteState.Text = participant.Muted ? "Desactivado" : "Activo";
            VoipConfigHelper.Save(_voipConfig);
            await ActualizarVolumenParticipanteAsync(identity, participant.MicVolume, participant.ScreenVolume,participant.Muted);
        };

        micSlider.ValueChanged += async (_, args) =>
        {
            // Snaps to the nearest 0.05: 0.37 / 0.05 = 7.4, which rounds to 7, giving 0.35. When
            // the slider is off the grid, the value is reassigned and the handler returns. The
            // reassignment raises ValueChanged again, this time on the grid, so one drag step
            // saves and sends only once.
            var stepped = Math.Round(args.NewValue / 0.05) * 0.05;
            if (Math.Abs(micSlider.Value - stepped) > 0.001)
            {
                micSlider.Value = stepped;
                return;
            }
            // Rounding to two decimals drops float noise such as 0.35000000000000003 from 7 × 0.05
            // before the value is stored and saved.
            participant.MicVolume = Math.Round(stepped, 2);
            micLabel.Text = $"Micrófono: {(int)Math.Round(participant.MicVolume * 100)}%";
            VoipConfigHelper.Save(_voipConfig);
            await ActualizarVolumenParticipanteAsync(identity, participant.MicVolume, participant.ScreenVolume, participant.Muted);
        };

        screenSlider.ValueChanged += async (_, args) =>
        {
            // Same snapping and re-entry pattern as the mic slider, applied to the screen-share
            // volume.
            var stepped = Math.Round(args.NewValue / 0.05) * 0.05;
            if (Math.Abs(screenSlider.Value - stepped) > 0.001)
            {
                screenSlider.Value = stepped;
                return;
            }
            participant.ScreenVolume = Math.Round(stepped, 2);
            screenLabel.Text = $"Pantalla: {(int)Math.Round(participant.ScreenVolume * 100)}%";
            VoipConfigHelper.Save(_voipConfig);
            await ActualizarVolumenParticipanteAsync(identity, participant.MicVolume, participant.ScreenVolume, participant.Muted);
        };
        // Botón nudge
        var nudgeBtn = new Button
        {
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                HorizontalAlignment = HorizontalAlignment.Center,
                Children =
                {
                    new TextBlock
                    {
                        Text = "🔔",
                        FontSize = 16,
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    new TextBlock
                    {
                        Text = "Dar un toque",
                        VerticalAlignment = VerticalAlignment.Center
                    }
                }
            },
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Margin = new Thickness(0, 16, 0, 0)
        };

        nudgeBtn.Click += async (_, __) =>
        {
            // The button stays disabled during the call and for 1200 ms after it. Because this
            // happens in finally, a failed call also re-enables it, which limits each card to
            // about one nudge per 1.2 seconds.
            nudgeBtn.IsEnabled = false;
            // The identity sits inside single quotes here, which is why EscapeJs also escapes the
            // ' character.
            try { await ExecJsAsync("window.lkSendNudge && window.lkSendNudge('" + EscapeJs(identity) + "');"); }
            finally { await Task.Delay(1200); nudgeBtn.IsEnabled = true; }
        };

        // ЁЯЪл Si el participante no es el arcade, no le mostramos un acceso directo a expulsarlo.
        Button kickArcadeBtn = null;

        // The kick button is built only when EsParticipanteArcade accepts the identity; otherwise
        // it stays null and is left out of the card.
        if (EsParticipanteArcade(identity))
        {
            kickArcadeBtn = new Button
            {
                Content = "Cerrar InutilArcade",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Background = new SolidColorBrush(Color.FromArgb(255, 143, 45, 45)),
                Foreground = new SolidColorBrush(Microsoft.UI.Colors.White)
            };

            kickArcadeBtn.Click += async (_, __) =>
            {
                // Disabled to block double clicks. It is enabled again only when removal fails;
                // after a successful removal it stays off.
                kickArcadeBtn.IsEnabled = false;

                // The button's click handler never catches exceptions itself, so an exception
                // thrown by ExpulsarParticipanteDelCanalAsync leaves the button disabled.
                var expulsado = await ExpulsarParticipanteDelCanalAsync(identity);

                if (!expulsado)
                {
                    await EnviarEstadoArcadeAlHtmlAsync(
                        "No se pudo expulsar InutilArcade del canal.",
                        isError: true);

                    kickArcadeBtn.IsEnabled = true;
                    return;
                }

                // The arcade session fields are cleared only after a confirmed removal, so a
                // failed attempt leaves them as they were.
                _arcadeParticipantIdentity = null;
                _arcadeActiveSessionId     = null;
                _arcadeActiveGameTitle     = null;

                await EnviarEstadoArcadeAlHtmlAsync(
                    "InutilArcade expulsado del canal.",
                    isError: false);
            };
        }

        // ЁЯО╕ Card / Flyout
        var content = new StackPanel
        {
            Padding = new Thickness(14),
            Spacing = 4,
            Width = 290,
            Children =
            {
                header,
                muteRow,
                micLabel,
                micSlider,
                screenLabel,
                screenSlider,
                nudgeBtn
            }
        };

        // Added last, so the kick button appears below the nudge button.
        if (kickArcadeBtn != null)
            content.Children.Add(kickArcadeBtn);

        var card = new Border
        {
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(8),
            Background = new SolidColorBrush(Color.FromArgb(255, 28, 28, 32)),
            BorderBrush = new SolidColorBrush(Color.FromArgb(255, 58, 58, 66)),
            BorderThickness = new Thickness(1),
            Child = content
        };

        var flyout = new Flyout
        {
            Content = card,
            Placement = FlyoutPlacementMode.Right
        };

        // The card opens to the right of the tapped element and is rebuilt on the next right-tap.
        flyout.ShowAt(anchor);


    }
    /// <summary>
    /// The catalog is fetched only once. Later calls skip the API and just resend the arcade status
    /// with a null message.
    /// </summary>
    private async Task CargarArcadeCatalogoInicialAsync()
    {
        if (_arcadeCatalogLoaded)
        {
            await EnviarEstadoArcadeAlHtmlAsync(message: null, isError: false);
            return;
        }

        try
        {
            await EnviarEstadoArcadeAlHtmlAsync("Cargando consolas...", isError: false);

            // The console list is cleared only after the fetch returns. A null result leaves it
            // empty, and blank system names are skipped.
            var systems = await _romsApi.ObtenerSistemasAsync();

            _arcadeSystems.Clear();

            if (systems != null)
            {
                foreach (var system in systems.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    _arcadeSystems.Add(new EmulatorSystemItem
                    {
                        Value = system,
                        Label = GetArcadeSystemDisplayName(system)
                    });
                }
            }

            // The first console is selected by default; this is null when no consoles were found.
            _arcadeSelectedSystem =
    _arcadeSystems.FirstOrDefault()?.Value;

            // The flag is set only after the systems load. If ObtenerSistemasAsync throws, it
            // stays false and the next call fetches again.
            _arcadeCatalogLoaded = true;

            if (!string.IsNullOrWhiteSpace(_arcadeSelectedSystem))
                await CargarArcadeRomsAsync(_arcadeSelectedSystem);
            else
                await EnviarEstadoArcadeAlHtmlAsync("No se encontraron consolas.", isError: true);
        }
        catch (Exception ex)
        {
            // Any failure reaches the page only as its message text.
            await EnviarEstadoArcadeAlHtmlAsync("Error cargando catalogo: " + ex.Message, isError: true);
        }
    }

    private async Task CargarArcadeRomsAsync(string system)
    {
        try
        {
            // The selection changes and the game list is emptied before the fetch, so the page
            // never mixes games from two consoles.
            _arcadeSelectedSystem = system;
            _arcadeRoms.Clear();

            // Los datos locales se reflejan de inmediato para que, al abrir un juego
            // o reiniciar la pestaña, salga el título bonito sin esperar al API.
            CargarArcadeMetadataLocal();

            await EnviarEstadoArcadeAlHtmlAsync("Cargando juegos de " + GetArcadeSystemDisplayName(system) + "...", isError: false);

            // Display titles are applied to the whole list first. Games with a blank FileUrl are
            // then left out.
            var roms = await _romsApi.ObtenerRomsPorSistemaAsync(system);

            if (roms != null)
            {
                await AplicarTitulosArcadeBonitosAsync(system, roms);

                foreach (var rom in roms.Where(x => !string.IsNullOrWhiteSpace(x.FileUrl)))
                    _arcadeRoms.Add(rom);
            }

            // Three games give "3 juego(s) disponible(s).", and zero games give the empty-console
            // message.
            await EnviarEstadoArcadeAlHtmlAsync(_arcadeRoms.Count > 0 ? $"{_arcadeRoms.Count} juego(s) disponible(s)." : "No hay juegos para esta consola.", isError: false);
        }
        catch (Exception ex)
        {
            // Clearing on error removes any games added before the exception.
            _arcadeRoms.Clear();
            await EnviarEstadoArcadeAlHtmlAsync("Error cargando juegos: " + ex.Message, isError: true);
        }
    }


    private async Task<string> GetActiveDeviceName()
    {
        // Reads the device id saved in settings, not the one the page reports, and resolves it
        // to a friendly name.
        LauncherSettings settings = SettingsManager.Settings;
        return GetDeviceNameFromId(settings.VoipMicrophoneDevice);
    }

    public static string GetDeviceNameFromId(string deviceId)
    {
        // A missing id is shown as "default" rather than looked up.
        if (string.IsNullOrWhiteSpace(deviceId))
            return "default";

        try
        {
            using var enumerator = new MMDeviceEnumerator();
            // Lists active endpoints of both flows, so a capture or a render id can be
            // resolved.
            var devices = enumerator.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active);

            foreach (MMDevice device in devices)
            {
                using (device)
                {
                    // Ids are compared case-insensitively.
                    if (device.ID.Equals(deviceId, StringComparison.OrdinalIgnoreCase))
                        return device.FriendlyName;
                }
            }
        }
        catch
        {
        }

        // Reached when no active endpoint matches or enumeration throws (errors are
        // swallowed), so the caller still gets the raw id to display.
        return deviceId;
    }

    private static List<MediaDeviceDto> ParseDevices(JsonElement arr)
    {
        var list = new List<MediaDeviceDto>();

        // EnumerateArray throws if the element is not a JSON array, so callers must pass the
        // array itself.
        foreach (JsonElement d in arr.EnumerateArray())
        {
            // A missing property or a JSON null becomes "", so every field of the DTO is
            // non-null.
            list.Add(new MediaDeviceDto
            {
                deviceId = d.TryGetProperty("deviceId", out JsonElement idEl) ? idEl.GetString() ?? "" : "",
                label = d.TryGetProperty("label", out JsonElement labelEl) ? labelEl.GetString() ?? "" : "",
                kind = d.TryGetProperty("kind", out JsonElement kindEl) ? kindEl.GetString() ?? "" : ""
            });
        }

        return list;
    }

    public Task RequestDevicesAsync() =>
        ExecJsAsync("window.lkGetDevices && window.lkGetDevices();");

    /// <summary>
    /// The id is serialized as a JSON string, so quotes and backslashes in it are escaped
    /// before it is placed in the script.
    /// </summary>
    public Task SetInputDeviceAsync(string deviceId) =>
        ExecJsAsync("window.lkSetInputDevice && window.lkSetInputDevice(" + JsonSerializer.Serialize(deviceId) + ");");

    public Task SetOutputDeviceAsync(string deviceId) =>
        ExecJsAsync("window.lkSetOutputDevice && window.lkSetOutputDevice(" + JsonSerializer.Serialize(deviceId) + ");");

    /// <summary>
    /// bool.ToString gives "True" or "False"; lower-casing turns it into a JavaScript literal.
    /// </summary>
    public Task SetMicEnabledAsync(bool enabled) =>
        ExecJsAsync("window.lkSetMicEnabled && window.lkSetMicEnabled(" + enabled.ToString().ToLowerInvariant() + ");");

    public Task DisconnectVoipAsync() =>
        ExecJsAsync("window.lkDisconnect && window.lkDisconnect();");

    private async Task TryPlayCalmezoSoundInCurrentVoipAsync(string filePath)
    {
        // Playback needs a live call, an initialized WebView core and an existing file;
        // otherwise the call returns without doing anything.
        if (!_isConnected ||
            LiveKitWebView?.CoreWebView2 == null ||
            !File.Exists(filePath))
            return;

        string url = BuildCalmezoDataUrl(filePath);
        // An empty URL means the file lies outside the storage root or its path could not be
        // resolved.
        if (string.IsNullOrWhiteSpace(url))
            return;

        // Passes the URL and the file name without extension, both JSON-escaped, to the page
        // function.
        await ExecJsAsync(
            $"window.lkPlayLocalSoundToRoom &&\n" +
            $"window.lkPlayLocalSoundToRoom(\n" +
            $"    {JsonSerializer.Serialize(url)},\n" +
            $"    {JsonSerializer.Serialize(Path.GetFileNameWithoutExtension(filePath))}\n" +
            $");"
        );
    }

    private static string BuildCalmezoDataUrl(string filePath)
    {
        try
        {
            string root = Path.GetFullPath(CalmezoStorageService.RootFolder);
            string full = Path.GetFullPath(filePath);
            // Paths are made absolute first so the relative path reflects the real location
            // even when the input is relative.
            string relative = Path.GetRelativePath(root, full);

            // A relative path that starts with ".." or is still rooted (for example on another
            // drive) lies outside the root, so no URL is built.
            if (relative.StartsWith("..", StringComparison.Ordinal) ||
                Path.IsPathRooted(relative))
                return string.Empty;

            // Each segment is percent-escaped and joined with "/". For example, with root
            // C:\data and file C:\data\sons\a b.mp3, the relative path "sons\a b.mp3" becomes
            // "sons/a%20b.mp3".
            string path = string.Join(
                "/",
                relative
                    .Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar })
                    .Where(part => !string.IsNullOrWhiteSpace(part))
                    .Select(Uri.EscapeDataString)
            );

            return "https://calmezodata/" + path;
        }
        catch
        {
            // Any path error, such as invalid characters, yields the same empty result as a
            // path outside the root.
            return string.Empty;
        }
    }

    private void SetDevice(string texto)
    {
        TB_Device.Text = texto;
    }

    private async Task MostrarDispositivoActivoAsync()
    {
        // The id from the page only gates the update; the name shown comes from settings via
        // GetActiveDeviceName.
        string? deviceId = await GetActiveInputDeviceIdAsync();

        if (string.IsNullOrWhiteSpace(deviceId))
        {
            Console.WriteLine("No se pudo obtener deviceId");
            return;
        }

        string devicename = await GetActiveDeviceName();
        SetDevice(devicename ?? "");
    }

    public async Task<string?> GetActiveInputDeviceIdAsync()
    {
        string result = await EvalJsAsync(
            "window.lkGetActiveInputDevice && window.lkGetActiveInputDevice();"
        );

        // The result is treated as JSON text: the literal "null" (the function missing or
        // returning null) and blank results both mean no device.
        if (string.IsNullOrWhiteSpace(result) || result == "null")
            return null;

        // Strips the surrounding quotes of a JSON string result to leave the bare id.
        return result.Trim().Trim('"');
    }

    private void SetButtonIcon(
        Image imageControl,
        ref string? currentFileName,
        string fileName)
    {
        // The ref field caches the last file name, so an unchanged state does not reload the
        // bitmap.
        if (string.Equals(currentFileName, fileName, StringComparison.Ordinal))
            return;

        currentFileName = fileName;

        // Icons are loaded from the package's Assets/Buttons folder by file name.
        imageControl.Source = new BitmapImage(
            new Uri($"ms-appx:///Assets/Buttons/{fileName}")
        );
    }

    private static void SetButtonEnabledIfChanged(
        Button button,
        ref bool? currentValue,
        bool enabled)
    {
        // A null cache means the state is unknown, so the first call always sets IsEnabled.
        if (currentValue.HasValue && currentValue.Value == enabled)
            return;

        currentValue = enabled;
        button.IsEnabled = enabled;
    }

    private void ActualizarIconosVoip()
    {
        // Each icon follows its flag: the "_off" image is shown while the flag is true, the
        // "_on" image while it is false.
        SetButtonIcon(
            ImgMuteMic,
            ref _currentMuteMicIcon,
            _isMuted ? "microfono_off.png" : "microfono_on.png"
        );

        SetButtonIcon(
            ImgMuteOutput,
            ref _currentMuteOutputIcon,
            _isOutputMuted ? "volumen_off.png" : "volumen_on.png"
        );

        SetButtonIcon(
            ImgShareScreen,
            ref _currentShareScreenIcon,
            _isScreenSharing ? "sherescreen_off.png" : "sherescreen_on.png"
        );

        SetButtonIcon(
            ImgWebcam,
            ref _currentWebcamIcon,
            _isWebcamActive ? "webcam_off.png" : "webcam_on.png"
        );
    }

    private async void ShareScreen_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The new value is sent as the requested state rather than asking the page to
            // toggle, and the flag changes only once the script has run.
            bool nuevoEstado = !_isScreenSharing;

            await ExecJsAsync(
                $"window.lkToggleScreenShare && window.lkToggleScreenShare({nuevoEstado.ToString().ToLowerInvariant()});"
            );
            _isScreenSharing = nuevoEstado;

            ActualizarIconosVoip();
        }
        catch (Exception ex)
        {
            // Errors are reported in the status line instead of being thrown, because an async
            // void handler has no caller to catch them.
            SetEstado("❌ Error pantalla: " + ex.Message, Colors.Red);
        }
    }

    private async void Webcam_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            bool nuevoEstado = !_isWebcamActive;

            await ExecJsAsync(
                $"window.lkToggleWebcam && window.lkToggleWebcam({nuevoEstado.ToString().ToLowerInvariant()});"
            );
            _isWebcamActive = nuevoEstado;

            ActualizarIconosVoip();
        }
        catch (Exception ex)
        {
            SetEstado("❌ Error webcam: " + ex.Message, Colors.Red);
        }
    }

    // ==============================================
    // Task que obtiene y valida token de app de Meta
    // ==============================================
    public async Task<string> GetAppAccessTokenAsync()
    {
        string clientId = "YOUR_META_APP_ID";
        string clientSecret = "YOUR_META_APP_SECRET";

        using HttpClient httpClient = new HttpClient();

        // Requests an app token with the client-credentials grant; any non-success status
        // throws with the response body in the message.
        string tokenUrl =
            $"https://graph.facebook.com/oauth/access_token" +
            $"?client_id={clientId}" +
            $"&client_secret={clientSecret}" +
            $"&grant_type=client_credentials";

        HttpResponseMessage tokenResponse =
            await httpClient.GetAsync(tokenUrl);

        if (!tokenResponse.IsSuccessStatusCode)
        {
            string error =
                await tokenResponse.Content.ReadAsStringAsync();

            throw new Exception("Error obteniendo token Meta: " + error);
        }

        string tokenJson =
            await tokenResponse.Content.ReadAsStringAsync();

        using JsonDocument tokenDoc =
            JsonDocument.Parse(tokenJson);

        // GetProperty throws if the response has no access_token field; a null or blank value
        // is rejected just below.
        string token =
            tokenDoc.RootElement
                .GetProperty("access_token")
                .GetString();

        if (string.IsNullOrWhiteSpace(token))
            throw new Exception("Meta devolvió token vacío.");

        // The token is checked with a second request to the app endpoint, and the token is
        // returned only if that request also succeeds.
        string validateUrl =
            "https://graph.facebook.com/v19.0/app?access_token=" +
            Uri.EscapeDataString(token);

        HttpResponseMessage validateResponse =
            await httpClient.GetAsync(validateUrl);

        if (!validateResponse.IsSuccessStatusCode)
        {
            string error =
                await validateResponse.Content.ReadAsStringAsync();

            throw new Exception("Token inválido: " + error);
        }

        return token;
    }

    // ==============================================
    // Abre link externo
    // ==============================================
    private void OpenExternalLink_Click(
        object sender,
        RoutedEventArgs e)
    {
        // Only chat items whose data context carries a non-blank Url are considered.
        if (sender is HyperlinkButton btn &&
            btn.DataContext is ChatMessageItemModel item &&
            !string.IsNullOrWhiteSpace(item.Url))
        {
            // Relative or malformed URLs are ignored.
            if (!Uri.TryCreate(item.Url, UriKind.Absolute, out Uri? uri))
                return;

            // Only http and https links reach the shell; other schemes are dropped without a
            // message.
            if (uri.Scheme != Uri.UriSchemeHttp &&
                uri.Scheme != Uri.UriSchemeHttps)
                return;

            // UseShellExecute hands the URL to the system's default handler.
            Process.Start(new ProcessStartInfo
            {
                FileName = uri.ToString(),
                UseShellExecute = true
            });
        }
    }

    private void AsegurarParticipantesEnConfig(JsonElement participants)
    {
        // A non-array value is ignored, so an unexpected payload leaves the config unchanged.
        if (participants.ValueKind != JsonValueKind.Array)
            return;

        bool cambiado = false;

        foreach (var p in participants.EnumerateArray())
        {
            // Entries without a string identity are skipped.
            if (!p.TryGetProperty("identity", out JsonElement identityEl))
                continue;

            var identity = identityEl.GetString();
            if (string.IsNullOrWhiteSpace(identity)) continue;

            // Identities are compared with ==, which is ordinal and case-sensitive, so
            // identities that differ only in case are stored as separate participants.
            bool yaExiste = _voipConfig.Participants.Any(x => x.Identity == identity);

            if (!yaExiste)
            {
                // New participants start at full mic and screen volume, unmuted; existing
                // entries are never changed here.
                _voipConfig.Participants.Add(
                    new Models.Voip.ParticipantSettings
                    {
                        Identity = identity,
                        MicVolume = 1.0,
                        ScreenVolume = 1.0,
                        Muted = false
                    }
                );

                cambiado = true;
            }
        }

        // The config is saved once, and only if at least one participant was added.
        if (cambiado)
            VoipConfigHelper.Save(_voipConfig);
    }
}
