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
using WinIU.AudioManager;
using WinIU3_Dalletro_Launcher.Core;
using WinIU3_Dalletro_Launcher.Services.Api;
using Windows.Storage.Pickers;
using WinUIEx;
using static LandaBex.Views.Minecraft.MinecraftHomePanel;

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
            if (!string.Equals(item.Info.Key, canalKey, StringComparison.Ordinal))
                continue;

            SincronizarUsuariosCanal(item.Node, usuarios, "🎧");
            ExpandNodeChain(item.Node);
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
            await EnviarEstadoArcadeAlHtmlAsync(estado: null, isError: false);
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

}
