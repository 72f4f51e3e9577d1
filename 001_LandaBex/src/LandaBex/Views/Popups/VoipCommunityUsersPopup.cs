/*
 * Turns a supplied list of registered players into search rows and does all searching locally.
 * Adding, removing and loading members go through delegates passed in by the caller. Typing
 * filters the rows, and picking a result enables Añadir. A successful add clears the search and
 * reloads the members. Members are reloaded when the dialog opens and after every add or remove,
 * and each CommunityMemberRow decides whether Quitar is allowed. Exceptions from the delegates are
 * caught in the click handlers and shown as status text.
 */
using LandaBex.Domain.Users;
using LandaBex.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI;

namespace LandaBex.Views.Popups;

public sealed partial class VoipCommunityUsersPopup : ContentDialog
{
    private readonly Func<Task<List<VoipCommunityMemberDto>>> _loadMembersAsync;
    private readonly Func<string, Task> _addMemberAsync;
    private readonly Func<long, Task> _removeMemberAsync;
    private readonly List<CommunityUserSearchRow> _allUsers;
    /// <summary>
    /// Set only by picking a search result. It is cleared on every text change and after a
    /// successful add, so Añadir always acts on a row from the current results.
    /// </summary>
    private CommunityUserSearchRow? _selectedUser;
    private bool _keepStatusOnClear;

    public VoipCommunityUsersPopup(
        string communityName,
        IEnumerable<UsuarioGamertagComunidadDto> registeredUsers,
        Func<Task<List<VoipCommunityMemberDto>>> loadMembersAsync,
        Func<string, Task> addMemberAsync,
        Func<long, Task> removeMemberAsync)
    {
        InitializeComponent();

        _loadMembersAsync = loadMembersAsync;
        _addMemberAsync = addMemberAsync;
        _removeMemberAsync = removeMemberAsync;

        // Users with a blank gamertag are dropped. The rest are sorted once, ignoring case, so
        // every search keeps alphabetical order. An empty result selects the load-failure message
        // below.
        _allUsers = registeredUsers
            .Where(x => !string.IsNullOrWhiteSpace(x.gamertag))
            .Select(x => new CommunityUserSearchRow(x))
            .OrderBy(x => x.Gamertag, StringComparer.OrdinalIgnoreCase)
            .ToList();

        TB_CommunityName.Text = communityName;
        TB_SearchStatus.Text = _allUsers.Count == 0
            ? "No se pudieron cargar usuarios registrados."
            : "Escribe al menos 2 letras para buscar usuarios registrados.";

        // Members load each time the dialog opens rather than in the constructor, because the
        // loader is asynchronous.
        Opened += async (_, _) =>
        {
            try
            {
                await RefreshMembersAsync();
            }
            catch (Exception ex)
            {
                TB_MemberCount.Text = ex.Message;
            }
        };
        LV_SearchResults.ItemsSource = Array.Empty<CommunityUserSearchRow>();
    }

    private async Task RefreshMembersAsync()
    {
        var rows = (await _loadMembersAsync())
            .Select(x => new CommunityMemberRow(x))
            .ToList();

        LV_Members.ItemsSource = rows;
        TB_MemberCount.Text = $"{rows.Count} miembro(s)";
        // The enablement is recomputed after ItemsSource is replaced, so Quitar reflects whatever
        // selection remains.
        BTN_Remove.IsEnabled = LV_Members.SelectedItem is CommunityMemberRow selected && selected.CanRemove;
    }

    private void LV_Members_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        BTN_Remove.IsEnabled = LV_Members.SelectedItem is CommunityMemberRow selected && selected.CanRemove;
    }

    private void TB_Search_TextChanged(object sender, TextChangedEventArgs e)
    {
        _selectedUser = null;
        BTN_Add.IsEnabled = false;

        var query = TB_Search.Text?.Trim() ?? string.Empty;
        var keepStatus = _keepStatusOnClear;
        _keepStatusOnClear = false;

        // The length is checked after trimming, so a query of " a " counts as one letter and
        // clears the results.
        if (query.Length < 2)
        {
            LV_SearchResults.ItemsSource = Array.Empty<CommunityUserSearchRow>();
            if (keepStatus && query.Length == 0)
                return;
            TB_SearchStatus.Text = "Escribe al menos 2 letras para buscar usuarios registrados.";
            TB_SearchStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 189, 189, 189));
            return;
        }

        // Matching is a case-insensitive substring test on gamertag or region. Only the first
        // twelve matches are shown, in alphabetical order.
        var matches = _allUsers
            .Where(x => x.Matches(query))
            .Take(12)
            .ToList();

        LV_SearchResults.ItemsSource = matches;

        if (matches.Count == 0)
        {
            TB_SearchStatus.Text = "No hay usuarios registrados que coincidan con esa busqueda.";
            TB_SearchStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 118, 105));
        }
        else
        {
            TB_SearchStatus.Text = $"{matches.Count} resultado(s). Selecciona el usuario correcto.";
            TB_SearchStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 189, 189, 189));
        }
    }

    private void LV_SearchResults_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A deselection, where SelectedItem is null, returns early and leaves _selectedUser and
        // Añadir unchanged. Only a text change clears them.
        if (LV_SearchResults.SelectedItem is not CommunityUserSearchRow selectedUser)
            return;

        _selectedUser = selectedUser;
        BTN_Add.IsEnabled = true;
        TB_SearchStatus.Text = "Seleccionado: " + selectedUser.Display;
        TB_SearchStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 182, 255, 0));
    }

    private async void BTN_Add_Click(object sender, RoutedEventArgs e)
    {
        if (_selectedUser is null)
            return;

        try
        {
            // The button is disabled before the await to block a second add while one is running.
            // If the add throws, the button stays disabled until a different search result is
            // selected.
            BTN_Add.IsEnabled = false;
            await _addMemberAsync(_selectedUser.Gamertag);
            _keepStatusOnClear = true;
            TB_Search.Text = string.Empty;
            _selectedUser = null;
            LV_SearchResults.ItemsSource = Array.Empty<CommunityUserSearchRow>();
            TB_SearchStatus.Text = "Usuario añadido. Puedes buscar otro usuario registrado.";
            TB_SearchStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 182, 255, 0));
            await RefreshMembersAsync();
        }
        catch (Exception ex)
        {
            TB_SearchStatus.Text = ex.Message;
            TB_SearchStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 118, 105));
        }
    }

    private async void BTN_Remove_Click(object sender, RoutedEventArgs e)
    {
        // CanRemove is checked again here, so the owner row is never passed to the remove
        // delegate.
        if (LV_Members.SelectedItem is not CommunityMemberRow row || !row.CanRemove)
            return;

        try
        {
            BTN_Remove.IsEnabled = false;
            await _removeMemberAsync(row.UserId);
            await RefreshMembersAsync();
        }
        catch (Exception ex)
        {
            // Removal errors reuse the member-count line until the next refresh overwrites it.
            TB_MemberCount.Text = ex.Message;
        }
    }
}

public sealed class CommunityMemberRow
{
    public CommunityMemberRow(VoipCommunityMemberDto dto)
    {
        UserId = dto.UserId;
        // The null-coalescing chain only falls back on null, not on empty text. For example, a
        // member with null gamertag, null name and id 42 is shown as "42".
        Gamertag = dto.Gamertag ?? dto.Nombre ?? dto.UserId.ToString();
        Role = dto.Role;
        // Nombre is shown only when it adds information, meaning it is not blank and differs from
        // Gamertag ignoring case. Otherwise the generic label is used.
        Subtitle = !string.IsNullOrWhiteSpace(dto.Nombre) &&
                   !string.Equals(dto.Nombre, Gamertag, StringComparison.OrdinalIgnoreCase)
            ? dto.Nombre
            : "Usuario registrado";
        Initial = string.IsNullOrWhiteSpace(Gamertag) ? "?" : Gamertag.Trim()[0].ToString().ToUpperInvariant();
        // Only the role "Owner", in any case, is protected. A null or other role is removable.
        // Protected rows get the brown badge colour.
        CanRemove = !string.Equals(dto.Role, "Owner", StringComparison.OrdinalIgnoreCase);
        RoleBackground = new SolidColorBrush(CanRemove
            ? Color.FromArgb(255, 63, 74, 63)
            : Color.FromArgb(255, 92, 66, 38));
    }

    public long UserId { get; }
    public string Gamertag { get; }
    public string Role { get; }
    public string Subtitle { get; }
    public string Initial { get; }
    public bool CanRemove { get; }
    public Brush RoleBackground { get; }
}

public sealed class CommunityUserSearchRow
{
    public CommunityUserSearchRow(UsuarioGamertagComunidadDto dto)
    {
        Gamertag = dto.gamertag?.Trim() ?? string.Empty;
        Comunidad = dto.ComunidadAutonoma?.Trim() ?? string.Empty;
        ComunidadDisplay = string.IsNullOrWhiteSpace(Comunidad) ? "Sin comunidad informada" : Comunidad;
        // Uses the first character of the gamertag, uppercased. The "?" fallback never appears in
        // search rows, because blank gamertags are filtered out in the popup constructor.
        Initial = string.IsNullOrWhiteSpace(Gamertag) ? "?" : Gamertag.Trim()[0].ToString().ToUpperInvariant();
        Display = string.IsNullOrWhiteSpace(Comunidad)
            ? Gamertag
            : Gamertag + " · " + Comunidad;
    }

    public string Gamertag { get; }
    public string Comunidad { get; }
    public string ComunidadDisplay { get; }
    public string Initial { get; }
    public string Display { get; }

    /// <summary>
    /// Both fields were trimmed in the constructor, and the caller trims the query, so stray spaces
    /// on either side do not block a match.
    /// </summary>
    public bool Matches(string query)
    {
        return Gamertag.Contains(query, StringComparison.OrdinalIgnoreCase) ||
               Comunidad.Contains(query, StringComparison.OrdinalIgnoreCase);
    }
}
