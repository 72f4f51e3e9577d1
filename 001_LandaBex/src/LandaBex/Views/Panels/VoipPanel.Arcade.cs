/*
 * Handles the arcade side of the voice panel: it keeps a participant list, an active session id
 * and title, and two metadata lookups, and sends them as a single state object to the web page
 * through `window.lkSetArcadeState`. Start, cancel and kick requests from the page are checked
 * here and then passed to `_arcadeApi` or `_livekitApi`, and each one ends by sending the state
 * again. Keyboard and controller presses are matched against the effective button mappings for the
 * selected system. They are forwarded only while `_isConnected` is true and
 * `ActualizarDisponibilidadArcade` has seen an arcade participant in the channel.
 * `VoipPanel_Unloaded` detaches the input handlers.
 */
using LandaBex.Models.Devices;
using LandaBex.Models.Emulator;
using LandaBex.Services.Api;
using LandaBex.Services.Emulator;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace LandaBex.Views.Panels;

public sealed partial class VoipPanel : Page
{
    /// <summary>
    /// Overwrites ROM titles in place with MAME titles, but only for the mame, mame2003 and neogeo
    /// systems. Other systems, or lists where no ROM has a URL, return unchanged. A ROM whose
    /// lookup returns a blank title keeps the title it already had.
    /// </summary>
    private static async Task AplicarTitulosArcadeBonitosAsync(string system, List<Models.EmulatorRomItem> roms)
    {
        if (!EsSistemaArcadeConTitulosMame(system))
            return;

        var firstRom = roms.FirstOrDefault(x =>
            !string.IsNullOrWhiteSpace(x.FileUrl));

        if (firstRom == null || string.IsNullOrWhiteSpace(firstRom.FileUrl))
            return;

        // The MAME title helper is awaited once, with the first ROM that has a URL, and this
        // happens before any per-ROM lookup in the loop below.
        await MameXmlHelper.EnsureMame2003TitlesAsync(firstRom.FileUrl);

        foreach (var rom in roms)
        {
            if (string.IsNullOrWhiteSpace(rom.FileUrl))
                continue;

            var tituloBonito = MameXmlHelper.GetMameTitleFromRomUrl(rom.FileUrl);

            if (!string.IsNullOrWhiteSpace(tituloBonito))
            {
                rom.Title = tituloBonito;
            }
        }
    }

    private static bool EsSistemaArcadeConTitulosMame(string? system)
    {
        // The match is exact and ignores case, so "NeoGeo" matches but "mame2010" does not. A null
        // system returns false.
        return system != null &&
            (system.Equals("mame", StringComparison.OrdinalIgnoreCase) ||
             system.Equals("mame2003", StringComparison.OrdinalIgnoreCase) ||
             system.Equals("neogeo", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Rebuilds the participant list from a JSON array. The local gamertag goes first, then each
    /// new identity in the order it arrives. Arcade identities are kept out of the list, and only
    /// the first one is stored in `_arcadeParticipantIdentity`. Input that is not an array leaves
    /// only the local user. The method ends by sending the state to the page.
    /// </summary>
    private async Task ActualizarArcadeParticipantesAsync(JsonElement participants)
    {
        // Both are reset first so that a participant or arcade identity that has left the channel
        // is dropped.
        _arcadeParticipants.Clear();
        _arcadeParticipantIdentity = null;

        var localIdentity = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag;
        if (!string.IsNullOrWhiteSpace(localIdentity))
        {
            _arcadeParticipants.Add(localIdentity);
        }

        if (participants.ValueKind == JsonValueKind.Array)
        {
            foreach (var participant in participants.EnumerateArray())
            {
                if (!participant.TryGetProperty("identity", out var identityProp))
                {
                    continue;
                }

                var identity = identityProp.GetString();
                if (string.IsNullOrWhiteSpace(identity))
                {
                    continue;
                }

                if (EsParticipanteArcade(identity))
                {
                    // `??=` keeps the first arcade identity seen when several are present.
                    _arcadeParticipantIdentity ??= identity;
                    continue;
                }

                // Duplicate removal is ordinal and case-sensitive, so "Bob" and "bob" are both
                // kept.
                if (!_arcadeParticipants.Contains(identity, StringComparer.Ordinal))
                {
                    _arcadeParticipants.Add(identity);
                }
            }
        }

        await EnviarEstadoArcadeAlHtmlAsync();
    }

    /// <summary>
    /// Starts a channel game from a page request. It needs a live connection and a channel key,
    /// reads the game fields under their camelCase or PascalCase names, and falls back to
    /// `_arcadeSelectedSystem` when no system is given. Each failed check sends an error message
    /// and returns before any API call is made.
    /// </summary>
    private async Task LanzarArcadeDesdeWebAsync(JsonElement root)
    {
        try
        {
            if (!_isConnected || _canalSeleccionado == null || string.IsNullOrWhiteSpace(_canalSeleccionado.Key))
            {
                await EnviarEstadoArcadeAlHtmlAsync("Conecta primero a un canal VOIP.", isError: true);
                return;
            }

            if (!root.TryGetProperty("game", out var game))
            {
                await EnviarEstadoArcadeAlHtmlAsync("No se ha recibido el juego seleccionado.", isError: true);
                return;
            }

            var romUrl = GetJsonString(game, "fileUrl", "FileUrl");
            var system = GetJsonString(game, "system", "System") ?? _arcadeSelectedSystem;
            var title = GetJsonString(game, "title", "Title");
            var imageUrl = GetJsonString(game, "imageUrl", "ImageUrl");
            var player1 = GetJsonString(root, "player1");
            var player2 = GetJsonString(root, "player2");
            var player3 = GetJsonString(root, "player3");
            var player4 = GetJsonString(root, "player4");

            if (string.IsNullOrWhiteSpace(romUrl))
            {
                await EnviarEstadoArcadeAlHtmlAsync("La ROM no tiene URL.", isError: true);
                return;
            }

            if (string.IsNullOrWhiteSpace(player1))
            {
                await EnviarEstadoArcadeAlHtmlAsync("Asigna Player 1 antes de iniciar.", isError: true);
                return;
            }

            // Duplicates are checked after trimming and ignoring case. Example: players "Ana", "
            // ana ", null and "" become ["Ana", "ana"]. The distinct count is 1 but the list has
            // 2, so the request is rejected.
            var assignedPlayers = new[] { player1, player2, player3, player4 }
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x!.Trim())
                .ToList();

            if (assignedPlayers.Count != assignedPlayers.Distinct(StringComparer.OrdinalIgnoreCase).Count())
            {
                await EnviarEstadoArcadeAlHtmlAsync("No puedes asignar el mismo usuario a varios Players.", isError: true);
                return;
            }

            // This progress message is sent before the API call is awaited, so the page shows it
            // while the request is pending.
            await EnviarEstadoArcadeAlHtmlAsync("Solicitando partida a InutilArcade...", isError: false);

            // The core comes from `ResolveArcadeCore(system)`. Players 2 to 4 are sent as null
            // when blank and trimmed otherwise.
            var response = await _arcadeApi.StartChannelGameAsync(new LandaBex.Models.Arcade.StartChannelGameRequest
            {
                ChannelName = _canalSeleccionado.Key,
                RomUrl = romUrl,
                System = system,
                Core = ResolveArcadeCore(system),
                Title = title,
                ImageUrl = imageUrl,
                Player1Identity = player1.Trim(),
                Player2Identity = string.IsNullOrWhiteSpace(player2) ? null : player2.Trim(),
                Player3Identity = string.IsNullOrWhiteSpace(player3) ? null : player3.Trim(),
                Player4Identity = string.IsNullOrWhiteSpace(player4) ? null : player4.Trim()
            });

            // A null response clears the session id, and the active title then falls back to the
            // requested title.
            _arcadeActiveSessionId = response?.SessionId;
            _arcadeActiveGameTitle = response?.GameTitle ?? title;

            await EnviarEstadoArcadeAlHtmlAsync(
                response != null
                    ? $"Partida creada: {response.GameTitle ?? title ?? "Juego"} ({response.State ?? "pendiente"})."
                    : "Partida solicitada.",
                isError: false);

            // The `&&` guard makes the script do nothing when the page has no `switchTab`. The
            // call only runs after the start request has returned.
            await ExecJsAsync("window.switchTab && window.switchTab('video');");
        }
        catch (Exception ex)
        {
            // Any exception, from the API or from `GetJsonString` on a non-string value, is shown
            // on the page as an error message instead of being thrown further.
            await EnviarEstadoArcadeAlHtmlAsync($"Error iniciando InutilArcade: {ex.Message}", isError: true);
        }
    }

    /// <summary>
    /// Chooses the session id from the request, or else from `_arcadeActiveSessionId`. With no
    /// session but a known arcade participant, it falls back to kicking that participant. With
    /// neither, it reports an error.
    /// </summary>
    private async Task CancelarArcadeDesdeWebAsync(JsonElement root)
    {
        try
        {
            var sessionId = GetJsonString(root, "sessionId") ?? _arcadeActiveSessionId;
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                if (!string.IsNullOrWhiteSpace(_arcadeParticipantIdentity))
                {
                    await ExpulsarInutilArcadeDesdeWebAsync();
                    return;
                }

                await EnviarEstadoArcadeAlHtmlAsync("No hay juego activo para cancelar.", isError: true);
                return;
            }

            await EnviarEstadoArcadeAlHtmlAsync("Cancelando juego...", isError: false);
            // The local session fields are cleared only after `StopChannelGameAsync` returns. If
            // it throws, they stay set and the catch reports the error.
            await _arcadeApi.StopChannelGameAsync(sessionId);
            _arcadeActiveSessionId = null;
            _arcadeActiveGameTitle = null;

            if (!string.IsNullOrWhiteSpace(_arcadeParticipantIdentity))
            {
                // The kick result is not checked on this path, and `_arcadeParticipantIdentity`
                // stays set until the next `ActualizarArcadeParticipantesAsync` rebuilds it.
                await ExpulsarParticipanteDelCanalAsync(_arcadeParticipantIdentity);
            }

            await EnviarEstadoArcadeAlHtmlAsync("Juego cancelado.", isError: false);
        }
        catch (Exception ex)
        {
            await EnviarEstadoArcadeAlHtmlAsync($"Error cancelando juego: {ex.Message}", isError: true);
        }
    }

    /// <summary>
    /// Kicks the arcade participant from the channel. The identity and session fields are cleared
    /// only when the kick reports success, so after a failure the state stays as it was and the
    /// action can be tried again.
    /// </summary>
    private async Task ExpulsarInutilArcadeDesdeWebAsync()
    {
        if (string.IsNullOrWhiteSpace(_arcadeParticipantIdentity))
        {
            await EnviarEstadoArcadeAlHtmlAsync("InutilArcade no esta conectado al canal.", isError: true);
            return;
        }

        await EnviarEstadoArcadeAlHtmlAsync("Cerrando InutilArcade...", isError: false);
        var expulsado = await ExpulsarParticipanteDelCanalAsync(_arcadeParticipantIdentity);

        if (!expulsado)
        {
            await EnviarEstadoArcadeAlHtmlAsync("No se pudo expulsar InutilArcade del canal.", isError: true);
            return;
        }

        _arcadeParticipantIdentity = null;
        _arcadeActiveSessionId = null;
        _arcadeActiveGameTitle = null;
        await EnviarEstadoArcadeAlHtmlAsync("InutilArcade expulsado del canal.", isError: false);
    }

    /// <summary>
    /// Returns false without calling the API when no channel key is selected; otherwise it returns
    /// the API's own result.
    /// </summary>
    private async Task<bool> ExpulsarParticipanteDelCanalAsync(string identity)
    {
        if (_canalSeleccionado == null || string.IsNullOrWhiteSpace(_canalSeleccionado.Key))
        {
            return false;
        }

        return await _livekitApi.ExpulsarParticipanteAsync(_canalSeleccionado.Key, identity);
    }

    // El botón arcade vive en la página de LiveKit: tras conectar, desconectar o cambiar los
    // participantes se le vuelve a mandar el estado arcade completo.
    private Task ActualizarEstadoBotonArcade() => EnviarEstadoArcadeAlHtmlAsync();

    /// <summary>
    /// Builds a full snapshot of the arcade state and passes it to `lkSetArcadeState`. Every arcade
    /// action calls this, and it reloads the metadata first so that `maxPlayers` follows the file's
    /// current contents. A null message is serialised as null.
    /// </summary>
    private Task EnviarEstadoArcadeAlHtmlAsync(string? message = null, bool isError = false)
    {
        CargarArcadeMetadataLocal();

        var localIdentity = WinIU3_Dalletro_Launcher.Services.Info.Session.Usuario?.Gamertag;
        // The local gamertag is put back at index 0 when it is missing, so the page can offer the
        // local user as a player even before any participant update has arrived.
        if (!string.IsNullOrWhiteSpace(localIdentity) &&
            !_arcadeParticipants.Contains(localIdentity, StringComparer.Ordinal))
        {
            _arcadeParticipants.Insert(0, localIdentity);
        }

        // Null strings are sent as empty strings, except `message`, which stays null when there is
        // no text.
        var payload = new
        {
            channelName = _canalSeleccionado?.Key ?? string.Empty,
            selectedSystem = _arcadeSelectedSystem ?? string.Empty,
            systems = _arcadeSystems.Select(x => new { value = x.Value, label = x.Label }).ToList(),
            games = _arcadeRoms.Select(x => new
            {
                title = x.Title,
                system = x.System,
                description = x.Description,
                fileUrl = x.FileUrl,
                imageUrl = x.ImageUrl,
                maxPlayers = ResolveArcadeMaxPlayers(x)
            }).ToList(),
            participants = _arcadeParticipants.Select(x => new { identity = x, displayName = x }).ToList(),
            activeSessionId = _arcadeActiveSessionId ?? string.Empty,
            activeGameTitle = _arcadeActiveGameTitle ?? string.Empty,
            arcadeParticipantIdentity = _arcadeParticipantIdentity ?? string.Empty,
            message = message,
            isError = isError
        };

        // The serialised JSON is a valid JavaScript object literal, so it is placed straight into
        // the script as the function argument.
        var json = JsonSerializer.Serialize(payload);
        return ExecJsAsync($"window.lkSetArcadeState && window.lkSetArcadeState({json});");
    }

    /// <summary>
    /// Loads Assets/arcade-rom-metadata.json into two lookups: one keyed by system plus normalised
    /// title, one by system plus ROM file name. A missing file leaves the earlier lookups in place,
    /// and any error is only written to debug output.
    /// </summary>
    private void CargarArcadeMetadataLocal()
    {
        try
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Assets", "arcade-rom-metadata.json");
            if (!File.Exists(path))
            {
                return;
            }

            var lastWrite = File.GetLastWriteTimeUtc(path);
            // The reload is skipped only when the timestamp is unchanged and the title lookup is
            // non-empty, so a file that produced no titles is read again on every call.
            if (_arcadeMetadataLastWriteTime == lastWrite && _arcadeMetadataByTitle.Count > 0)
            {
                return;
            }

            var json = File.ReadAllText(path);
            var document = JsonSerializer.Deserialize<ArcadeRomMetadataDocument>(json, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });

            // The lookups are cleared only after deserialising succeeds, so a parse exception
            // keeps the old entries and the old timestamp.
            _arcadeMetadataByTitle.Clear();
            _arcadeMetadataByFile.Clear();

            if (document?.Games != null)
            {
                foreach (var game in document.Games)
                {
                    if (string.IsNullOrWhiteSpace(game.System))
                    {
                        continue;
                    }

                    // A normalised title already present in the file is preferred; otherwise the
                    // display title goes through `NormalizeArcadeTitle`, the same way
                    // `ResolveArcadeMaxPlayers` normalises its lookups.
                    var title = !string.IsNullOrWhiteSpace(game.NormalizedTitle)
                        ? game.NormalizedTitle
                        : NormalizeArcadeTitle(game.Title);

                    if (!string.IsNullOrWhiteSpace(title))
                    {
                        // Later entries with the same key overwrite earlier ones.
                        _arcadeMetadataByTitle[BuildArcadeMetadataKey(game.System, title)] = game;
                    }

                    if (!string.IsNullOrWhiteSpace(game.RomFileName))
                    {
                        _arcadeMetadataByFile[BuildArcadeMetadataKey(game.System, game.RomFileName)] = game;
                    }
                }
            }

            // The timestamp is recorded only after both lookups are filled, so a failed load is
            // tried again on the next call.
            _arcadeMetadataLastWriteTime = lastWrite;
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"Error cargando metadatos arcade: {ex.Message}");
        }
    }

    /// <summary>
    /// Returns a ROM's player count from the metadata, trying the title first and the file name
    /// second. It returns null for a blank system or when neither key is found. Example: system
    /// "neogeo" and title "The King of Fighters '98" give the key "neogeo|king of fighters 98".
    /// </summary>
    private int? ResolveArcadeMaxPlayers(Models.EmulatorRomItem rom)
    {
        var system = rom.System ?? _arcadeSelectedSystem;
        if (string.IsNullOrWhiteSpace(system))
        {
            return null;
        }

        var normalizedTitle = NormalizeArcadeTitle(rom.Title);
        if (!string.IsNullOrWhiteSpace(normalizedTitle) &&
            _arcadeMetadataByTitle.TryGetValue(BuildArcadeMetadataKey(system, normalizedTitle), out var byTitle))
        {
            return byTitle.MaxPlayers;
        }

        var fileName = GetArcadeRomFileName(rom.FileUrl);
        if (!string.IsNullOrWhiteSpace(fileName) &&
            _arcadeMetadataByFile.TryGetValue(BuildArcadeMetadataKey(system, fileName), out var byFile))
        {
            return byFile.MaxPlayers;
        }

        return null;
    }

    /// <summary>
    /// Both parts are trimmed and lowercased, then joined with "|". For example, " NeoGeo " and
    /// "KOF98" give "neogeo|kof98".
    /// </summary>
    private static string BuildArcadeMetadataKey(string system, string value)
    {
        return $"{system.Trim().ToLowerInvariant()}|{value.Trim().ToLowerInvariant()}";
    }

    /// <summary>
    /// Lowercases the title, turns every character that is not a letter or digit (including
    /// '&amp;') into a separator, collapses runs of separators into one space, and drops the words
    /// the, a and an. Example: "The Tom &amp; Jerry" becomes "tom jerry".
    /// </summary>
    private static string NormalizeArcadeTitle(string? title)
    {
        if (string.IsNullOrWhiteSpace(title))
        {
            return string.Empty;
        }

        var chars = new List<char>(title.Length);
        // Starting with `lastWasSpace` set to true drops leading separators, and each later run of
        // separators becomes a single space.
        var lastWasSpace = true;

        foreach (var ch in title.ToLowerInvariant())
        {
            var normalized = ch switch
            {
                '&' => ' ',
                _ when char.IsLetterOrDigit(ch) => ch,
                _ => ' '
            };

            if (char.IsLetterOrDigit(normalized))
            {
                chars.Add(normalized);
                lastWasSpace = false;
            }
            else if (!lastWasSpace)
            {
                chars.Add(' ');
                lastWasSpace = true;
            }
        }

        var normalizedTitle = new string(chars.ToArray()).Trim();
        // Articles are removed only as whole words, anywhere in the title, so "another" is kept.
        var words = normalizedTitle
            .Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Where(x => x is not ("the" or "a" or "an"));

        return string.Join(' ', words);
    }

    private static string? GetArcadeRomFileName(string? fileUrl)
    {
        if (string.IsNullOrWhiteSpace(fileUrl))
        {
            return null;
        }

        try
        {
            var uri = new Uri(fileUrl);
            return Path.GetFileNameWithoutExtension(uri.AbsolutePath);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns the first listed property that exists and is not null. A present non-string value,
    /// such as a number, makes `GetString` throw, and the callers' try blocks then report the
    /// error.
    /// </summary>
    private static string? GetJsonString(JsonElement element, params string[] names)
    {
        foreach (var name in names)
        {
            if (element.TryGetProperty(name, out var prop) && prop.ValueKind != JsonValueKind.Null && prop.ValueKind != JsonValueKind.Undefined)
            {
                return prop.GetString();
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the profile's display name unless `GetOrDefault` returned the "generic" fallback
    /// profile. In that case it shows the trimmed system id in upper case, and "Desconocido" for a
    /// blank id.
    /// </summary>
    private static string GetArcadeSystemDisplayName(string? system)
    {
        if (string.IsNullOrWhiteSpace(system))
        {
            return "Desconocido";
        }

        var profile = EmulatorControlProfiles.GetOrDefault(system);
        if (!string.Equals(profile.SystemId, "generic", StringComparison.OrdinalIgnoreCase))
        {
            return profile.DisplayName;
        }

        return system.Trim().ToUpperInvariant();
    }

    /// <summary>
    /// Returns the profile's EmulatorJS control scheme when there is one. Otherwise it returns the
    /// trimmed system id, with "mame" mapped to "mame2003", or null for a blank system.
    /// </summary>
    private static string? ResolveArcadeCore(string? system)
    {
        if (string.IsNullOrWhiteSpace(system))
        {
            return null;
        }

        var profile = EmulatorControlProfiles.GetOrDefault(system);
        if (!string.IsNullOrWhiteSpace(profile.EmulatorJsControlScheme))
        {
            return profile.EmulatorJsControlScheme;
        }

        var value = system.Trim();
        return value.Equals("mame", StringComparison.OrdinalIgnoreCase) ? "mame2003" : value;
    }

    /// <summary>
    /// Detaches the handlers. Otherwise the static controller service would keep a reference to
    /// this page and keep calling it after unload.
    /// </summary>
    private void VoipPanel_Unloaded(object sender, RoutedEventArgs e)
    {
        LandaBex.Services.Input.GameControllerService.Instance.InputChanged -= GameControllerService_InputChanged;
        KeyDown -= VoipPanel_KeyDown;
        KeyUp -= VoipPanel_KeyUp;
    }

    /// <summary>
    /// Records whether an arcade participant is present. When availability is lost, the held-key
    /// set is cleared so that no key stays marked as held across the gap.
    /// </summary>
    private void ActualizarDisponibilidadArcade(JsonElement participants)
    {
        var wasAvailable = _isArcadeInputAvailable;
        _isArcadeInputAvailable = HayInutilArcadeEnCanal(participants);

        if (wasAvailable && !_isArcadeInputAvailable)
        {
            _pressedKeyboardInputs.Clear();
        }
    }

    /// <summary>
    /// Local participants are skipped even when their identity matches, so only a remote arcade
    /// participant enables input.
    /// </summary>
    private static bool HayInutilArcadeEnCanal(JsonElement participants)
    {
        if (participants.ValueKind != JsonValueKind.Array)
        {
            return false;
        }

        foreach (var participant in participants.EnumerateArray())
        {
            if (participant.TryGetProperty("local", out var localProp) && localProp.ValueKind == JsonValueKind.True)
            {
                continue;
            }

            if (!participant.TryGetProperty("identity", out var identityProp))
            {
                continue;
            }

            var identity = identityProp.GetString();
            if (EsParticipanteArcade(identity))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches any identity that contains "InutilArcade" in any case, or that starts with "arcade".
    /// For example, "inutilarcade-2" and "ArcadeBot" match, but "myarcade" does not.
    /// </summary>
    private static bool EsParticipanteArcade(string? identity)
    {
        if (string.IsNullOrWhiteSpace(identity))
        {
            return false;
        }

        var normalized = identity.Trim();
        return normalized.Equals("InutilArcade", StringComparison.OrdinalIgnoreCase) ||
               normalized.StartsWith("InutilArcade", StringComparison.OrdinalIgnoreCase) ||
               normalized.Contains("InutilArcade", StringComparison.OrdinalIgnoreCase) ||
               normalized.StartsWith("arcade", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Controller events are moved onto the UI dispatcher because the handling reads page state and
    /// runs scripts in the web view. Exceptions are logged here because an async lambda has no
    /// caller to receive them.
    /// </summary>
    private void GameControllerService_InputChanged(object? sender, LandaBex.Models.Devices.ControllerInputEvent e)
    {
        DispatcherQueue.TryEnqueue(async () =>
        {
            try
            {
                await ProcesarPulsacionMandoArcadeAsync(e);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"❌ Error enviando input arcade: {ex.Message}");
            }
        });
    }

    /// <summary>
    /// Drops input while disconnected or while no arcade participant is present. When the settings
    /// name a device, events from other devices are ignored. The first mapping for the selected
    /// system that matches the input wins, and unmatched inputs are only logged.
    /// </summary>
    private async Task ProcesarPulsacionMandoArcadeAsync(LandaBex.Models.Devices.ControllerInputEvent e)
    {
        var settings = SettingsManager.Settings;
        if (!_isConnected || !_isArcadeInputAvailable)
        {
            return;
        }

        if (!string.IsNullOrWhiteSpace(settings.ControllerSelectedDeviceId) &&
            !settings.ControllerSelectedDeviceId.Equals(e.DeviceId, StringComparison.Ordinal))
        {
            return;
        }

        var mapping = GetEffectiveControllerMappings(settings)
            .FirstOrDefault(x => IsMappingForSelectedSystem(x, settings) && IsControllerInputMatch(x, e));

        if (mapping == null)
        {
            Debug.WriteLine($"🎮 Input sin mapping arcade: {e.InputCode} / {e.DisplayName}");
            return;
        }

        Debug.WriteLine($"🎮 Enviando arcade input: {mapping.Label} -> {mapping.ActionId} / pressed={e.IsPressed}");
        await EnviarPulsacionArcadeAsync(mapping, e);
    }

    /// <summary>
    /// `HashSet.Add` returns false for auto-repeat while a key is held, so only the first press of
    /// each key is sent.
    /// </summary>
    private async void VoipPanel_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        var inputCode = $"Key:{e.Key}";
        if (!_pressedKeyboardInputs.Add(inputCode))
        {
            return;
        }

        try
        {
            await EnviarPulsacionTecladoAsync(inputCode, e.Key.ToString(), true);
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"❌ Error enviando input arcade: {ex.Message}");
        }
    }

    /// <summary>
    /// The release is always removed from the set and sent, even for a key that was never recorded
    /// as pressed.
    /// </summary>
    private async void VoipPanel_KeyUp(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        var inputCode = $"Key:{e.Key}";
        _pressedKeyboardInputs.Remove(inputCode);
        try
        {
            await EnviarPulsacionTecladoAsync(inputCode, e.Key.ToString(), false);
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"❌ Error enviando input arcade: {ex.Message}");
        }
    }

    /// <summary>
    /// Matches the mapping's `KeyboardInputCode` ignoring case and, with the "keyboard" device id,
    /// builds a synthetic controller event so that keyboard and controller share the same send
    /// path.
    /// </summary>
    private async Task EnviarPulsacionTecladoAsync(string inputCode, string displayName, bool isPressed)
    {
        if (!_isConnected || !_isArcadeInputAvailable)
        {
            return;
        }

        var settings = SettingsManager.Settings;
        var mapping = GetEffectiveControllerMappings(settings)
            .FirstOrDefault(x => IsMappingForSelectedSystem(x, settings) &&
                                 string.Equals(x.KeyboardInputCode, inputCode, StringComparison.OrdinalIgnoreCase));

        if (mapping == null)
        {
            return;
        }

        await EnviarPulsacionArcadeAsync(mapping, new LandaBex.Models.Devices.ControllerInputEvent
        {
            DeviceId = "keyboard",
            DeviceName = "Teclado",
            InputCode = inputCode,
            DisplayName = displayName,
            IsPressed = isPressed
        });
    }

    /// <summary>
    /// A blank selected system falls back to "arcade", and the comparison ignores case.
    /// </summary>
    private static bool IsMappingForSelectedSystem(LandaBex.Models.Devices.ControllerButtonMapping mapping, LauncherSettings settings)
    {
        var selectedSystem = string.IsNullOrWhiteSpace(settings.ControllerSelectedSystemId) ? "arcade" : settings.ControllerSelectedSystemId;
        return mapping.SystemId.Equals(selectedSystem, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Picks the mappings for the selected system in this order: saved mappings for the selected
    /// device, then saved mappings with no device id, then all saved mappings for the system. When
    /// none are saved, defaults are built from the profile's bindings.
    /// </summary>
    private static IReadOnlyList<LandaBex.Models.Devices.ControllerButtonMapping> GetEffectiveControllerMappings(LauncherSettings settings)
    {
        var savedMappings = settings.ControllerMappings?
            .Where(x => IsMappingForSelectedSystem(x, settings))
            .ToList();

        if (savedMappings != null && savedMappings.Count > 0)
        {
            var selectedDeviceId = settings.ControllerSelectedDeviceId;
            if (!string.IsNullOrWhiteSpace(selectedDeviceId))
            {
                var selectedMappings = savedMappings
                    .Where(x => x.DeviceId.Equals(selectedDeviceId, StringComparison.OrdinalIgnoreCase))
                    .ToList();

                if (selectedMappings.Count > 0)
                {
                    return selectedMappings;
                }
            }

            var legacyMappings = savedMappings
                .Where(x => string.IsNullOrWhiteSpace(x.DeviceId))
                .ToList();

            return legacyMappings.Count > 0 ? legacyMappings : savedMappings;
        }

        var systemId = string.IsNullOrWhiteSpace(settings.ControllerSelectedSystemId) ? "arcade" : settings.ControllerSelectedSystemId;
        var profile = EmulatorControlProfiles.GetOrDefault(systemId);

        return profile.Bindings
            .Select(binding =>
            {
                // Only the first preferred controller input is used. `None` gives an empty
                // controller code and the display text "-"; any other value becomes "Preferred:"
                // followed by the enum name.
                var preferredInput = binding.PreferredControllerInputs.FirstOrDefault();
                var controllerInputCode = preferredInput == EmulatorControllerInputCode.None
                    ? string.Empty
                    : $"Preferred:{preferredInput}";

                return new LandaBex.Models.Devices.ControllerButtonMapping
                {
                    SystemId = profile.SystemId,
                    ActionId = binding.ActionId,
                    Label = binding.Label,
                    KeyboardInputCode = KeyboardToInputCode(binding.KeyboardKey),
                    KeyboardDisplay = binding.KeyboardDisplay,
                    ControllerInputCode = controllerInputCode,
                    ControllerInputDisplay = preferredInput == EmulatorControllerInputCode.None ? "-" : preferredInput.ToString()
                };
            })
            .ToList();
    }

    /// <summary>
    /// Matches when either mapping code equals the event's input code, ignoring case, or when
    /// either code matches as a preferred controller input.
    /// </summary>
    private static bool IsControllerInputMatch(LandaBex.Models.Devices.ControllerButtonMapping mapping, LandaBex.Models.Devices.ControllerInputEvent input)
    {
        return string.Equals(mapping.ControllerInputCode, input.InputCode, StringComparison.OrdinalIgnoreCase) ||
               string.Equals(mapping.InputCode, input.InputCode, StringComparison.OrdinalIgnoreCase) ||
               IsPreferredControllerInputMatch(mapping.ControllerInputCode, input) ||
               IsPreferredControllerInputMatch(mapping.InputCode, input);
    }

    // ════════════════════════════════════════════════════════════
    // MANDOS Y TECLADO → BOTONES ARCADE
    // ════════════════════════════════════════════════════════════

    private static bool IsPreferredControllerInputMatch(
        string mappingCode,
        ControllerInputEvent input)
    {
        // A mapping code only takes part in this match when it carries this prefix, in any
        // letter case; the rest of the code is the display name to compare.
        const string prefix = "Preferred:";

        if (string.IsNullOrWhiteSpace(mappingCode) ||
            !mappingCode.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            return false;

        // For example, "Preferred:Xbox Controller" leaves "Xbox Controller", which matches a
        // DisplayName of "xbox-controller" through the normalized comparison below.
        string preferred = mappingCode.Substring(prefix.Length);

        // Tries an exact case-insensitive match first, then a looser one with spaces, hyphens
        // and underscores removed. A null DisplayName normalizes to "", so it still matches a
        // code that is just "Preferred:".
        return string.Equals(preferred, input.DisplayName, StringComparison.OrdinalIgnoreCase) ||
               string.Equals(
                   NormalizeControllerDisplay(preferred),
                   NormalizeControllerDisplay(input.DisplayName),
                   StringComparison.OrdinalIgnoreCase);
    }

    private static string NormalizeControllerDisplay(string value)
    {
        // Returns "" for null or blank input, so callers can compare the result without null
        // checks.
        if (string.IsNullOrWhiteSpace(value))
            return string.Empty;

        return value
            .Replace(" ", string.Empty)
            .Replace("-", string.Empty)
            .Replace("_", string.Empty);
    }

    private static string KeyboardToInputCode(string keyboardKey)
    {
        if (string.IsNullOrWhiteSpace(keyboardKey))
            return string.Empty;

        // The key is trimmed and lower-cased first, so "  Up Arrow " and "up arrow" give the
        // same code.
        string key = keyboardKey.Trim().ToLowerInvariant();

        // Named keys map to fixed codes, and a single letter or digit is upper-cased ("a"
        // gives "Key:A"). Any other text is upper-cased whole, so "f1" gives "Key:F1" and
        // "page down" gives "Key:PAGE DOWN", keeping its space.
        return key switch
        {
            "up arrow" => "Key:Up",
            "down arrow" => "Key:Down",
            "left arrow" => "Key:Left",
            "right arrow" => "Key:Right",
            "enter" => "Key:Enter",
            "tab" => "Key:Tab",
            "space" => "Key:Space",
            _ when key.Length == 1 && char.IsLetterOrDigit(key[0])
                => $"Key:{char.ToUpperInvariant(key[0])}",
            _ => "Key:" + key.ToUpperInvariant()
        };
    }

    private Task EnviarPulsacionArcadeAsync(
        ControllerButtonMapping mapping,
        ControllerInputEvent input)
    {
        // One payload carries both the press state and the source device, so the page gets
        // press and release events alike. buttonCode is null for actions with no numeric code
        // and is serialized as JSON null.
        var payload = new
        {
            action = mapping.ActionId,
            button = ToArcadeButton(mapping.ActionId),
            buttonCode = ToEmulatorJsButtonCode(mapping.ActionId),
            label = mapping.Label,
            input = input.InputCode,
            inputLabel = input.DisplayName,
            pressed = input.IsPressed,
            deviceId = input.DeviceId,
            deviceName = input.DeviceName
        };

        // The serialized object is inserted directly as a JavaScript object literal in the
        // call below.
        string json = JsonSerializer.Serialize(payload);

        return ExecJsAsync(
            "window.lkSendArcadeInput && window.lkSendArcadeInput(" + json + ");"
        );
    }

    private static string ToArcadeButton(string actionId)
    {
        // Matching is case-insensitive, and the result is always upper case; an unknown action
        // is passed through upper-cased ("a" gives "A"). Null or empty gives "", and COIN is
        // sent as SELECT.
        return actionId?.ToUpperInvariant() switch
        {
            null or "" => string.Empty,
            "DPAD_UP" => "UP",
            "DPAD_DOWN" => "DOWN",
            "DPAD_LEFT" => "LEFT",
            "DPAD_RIGHT" => "RIGHT",
            "COIN" => "SELECT",
            var other => other
        };
    }

    private static int? ToEmulatorJsButtonCode(string actionId)
    {
        // Unknown or null actions give null rather than a default code. COIN and SELECT share
        // one code, consistent with ToArcadeButton sending COIN as SELECT.
        return actionId?.ToUpperInvariant() switch
        {
            "B" => 8,
            "A" => 0,
            "Y" => 9,
            "X" => 1,
            "L" => 10,
            "R" => 11,
            "L2" => 12,
            "R2" => 13,
            "SELECT" => 2,
            "COIN" => 2,
            "START" => 3,
            "DPAD_UP" => 4,
            "DPAD_DOWN" => 5,
            "DPAD_LEFT" => 6,
            "DPAD_RIGHT" => 7,
            "LEFT_STICK_RIGHT" => 16,
            "LEFT_STICK_LEFT" => 17,
            "LEFT_STICK_DOWN" => 18,
            "LEFT_STICK_UP" => 19,
            "RIGHT_STICK_RIGHT" => 20,
            "RIGHT_STICK_LEFT" => 21,
            "RIGHT_STICK_DOWN" => 22,
            "RIGHT_STICK_UP" => 23,
            _ => null
        };
    }
}
