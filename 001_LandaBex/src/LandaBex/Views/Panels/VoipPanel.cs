/*
 * Partial code of the voice-chat page that keeps a flag saying whether the window is active and
 * detaches this page from the static sound-request event when it unloads. It also nests three
 * helper types. A picker reads the chosen gamertag from its text box's Tag. A search row turns a
 * gamertag and community record into trimmed display strings and does case-insensitive matching.
 * Two plain classes with nullable settable properties hold ROM metadata.
 */
#pragma warning disable CA1416

using LandaBex.Domain.Users;
using LandaBex.Models;
using LandaBex.Models.ChatMessages;
using LandaBex.Models.Voip;
using LandaBex.Services;
using LandaBex.Services.Api;
using LandaBex.Services.Calmezo;
using LandaBex.Views;
using InutilDock;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Win32;
using NAudio.Wave;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Media;
using Windows.Foundation;
using Windows.Graphics;
using Windows.Media.Capture.Frames;
using Windows.Media.Core;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI;
using Windows.UI.Popups;
using WinRT.Interop;

namespace LandaBex.Views.Panels
{
    public sealed partial class VoipPanel : Page
    {
        private void OnWindowActivated(object sender, WindowActivatedEventArgs e)
        {
            // Both activation states, by code and by pointer, count as focused, and only
            // Deactivated clears the flag.
            _appEnFoco = e.WindowActivationState !=
                         WindowActivationState.Deactivated;
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            // The event is reached through the type, so it is static and would keep a reference to
            // this page after unload unless the handler is removed here.
            LandaBex.Services.Calmezo.CalmezoVoipSoundBridge.SoundRequested -=
                TryPlayCalmezoSoundInCurrentVoipAsync;
        }

        /// <summary>
        /// The selection lives in the text box's Tag rather than its Text, so typed text alone
        /// never counts as a choice.
        /// </summary>
        private sealed class UserSearchPicker
        {
            private readonly TextBox _input;
            private readonly ListView _results;

            public UserSearchPicker(StackPanel content, TextBox input, ListView results)
            {
                Content = content;
                _input = input;
                _results = results;
            }

            public StackPanel Content { get; }

            public string? GetSelectedGamertag()
            {
                // This returns null when Tag is null or holds anything other than a string.
                return _input.Tag as string;
            }

            /// <summary>
            /// Resetting Tag along with Text makes GetSelectedGamertag return null until a new
            /// selection is stored.
            /// </summary>
            public void Clear()
            {
                _input.Text = string.Empty;
                _input.Tag = null;
                _results.SelectedItem = null;
            }
        }

        private sealed class UserSearchRow
        {
            public UserSearchRow(UsuarioGamertagComunidadDto dto)
            {
                // Null fields become empty strings so Matches and the display strings never work
                // on null.
                Gamertag = dto.gamertag?.Trim() ?? string.Empty;
                Comunidad = dto.ComunidadAutonoma?.Trim() ?? string.Empty;
                ComunidadDisplay = string.IsNullOrWhiteSpace(Comunidad) ? "Sin comunidad informada" : Comunidad;
                // For example, "zeta" gives "Z", while an empty or blank gamertag gives "?".
                Initial = string.IsNullOrWhiteSpace(Gamertag) ? "?" : Gamertag.Trim()[0].ToString().ToUpperInvariant();
                // With a community this gives "Ana · Madrid", and without one it gives just "Ana".
                Display = string.IsNullOrWhiteSpace(Comunidad) ? Gamertag : Gamertag + " · " + Comunidad;
            }

            public string Gamertag { get; }
            public string Comunidad { get; }
            public string ComunidadDisplay { get; }
            public string Initial { get; }
            public string Display { get; }

            public bool Matches(string query)
            {
                // An empty query matches every row because Contains of an empty string is true,
                // and a null query throws.
                return Gamertag.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                       Comunidad.Contains(query, StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// Controls that show an item by its string form display the combined text.
            /// </summary>
            public override string ToString() => Display;
        }

        private sealed class ArcadeRomMetadataDocument
        {
            /// <summary>
            /// The list may be null, so readers must check it before iterating.
            /// </summary>
            public List<ArcadeRomMetadataItem>? Games { get; set; }
        }

        /// <summary>
        /// Every property is nullable, so an item may lack any of these values.
        /// </summary>
        private sealed class ArcadeRomMetadataItem
        {
            public string? System { get; set; }
            public string? Title { get; set; }
            public string? NormalizedTitle { get; set; }
            public string? RomFileName { get; set; }
            public int? MaxPlayers { get; set; }
        }
    }
}
