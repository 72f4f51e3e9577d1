/*
 * Turns saved top-button settings into a deck of launcher buttons and runs whichever child button
 * the user presses. The static EnsureDefaultButtons repairs a saved list first. It relabels types
 * from known titles, drops duplicates, adds the Steam, Sounds and Stats defaults, puts Stats at
 * the front and hands the list to storage normalization. BuildDeck then maps each setting to a
 * view model, and BuildChildren picks each one's children by type from the Steam cache, Epic
 * games, PC game sections, a sound folder or a plain folder. Execute acts on each child's Action
 * string, which those builders set to "steam", "epic", "sound" or "file".
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LandaBex.Helpers;
using Inutil_Launcher.helpers;
using LandaBex.Models;
using LandaBex.Models.Calmezo;

namespace LandaBex.Services.Calmezo;

public sealed class CalmezoService
{
    /// <summary>
    /// A non-null list is changed in place and returned, and null starts a new list. Types are
    /// normalized before duplicate removal so that entries sharing a title but saved with different
    /// types end up with the same Type|Title key and collapse into one.
    /// </summary>
    public static List<CalmezoTopButtonSetting> EnsureDefaultButtons(List<CalmezoTopButtonSetting>? buttons)
    {
        CalmezoStorageService.EnsureStorage();
        var currentButtons = buttons ?? [];
        NormalizeButtonTypesAfterEnumMigration(currentButtons);
        RemoveDuplicateButtonsAfterMigration(currentButtons);

        // An empty list gets Steam and Sounds here, so the checks below add only Stats, and the
        // final order becomes Stats, Steam, Sonidos.
        if (currentButtons.Count == 0)
        {
            currentButtons.Add(new CalmezoTopButtonSetting
            {
                Title = "Steam",
                Type = CalmezoButtonType.Steam,
                IconPath = CalmezoStorageService.CopyIconToStorage(Path.Combine(AppContext.BaseDirectory, "Assets/IconPng/steamtranwhite.png"))
            });
            currentButtons.Add(new CalmezoTopButtonSetting
            {
                Title = "Sonidos",
                Type = CalmezoButtonType.Sounds,
                IconPath = CalmezoStorageService.CopyIconToStorage(Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png")),
                SourceFolder = CalmezoStorageService.SoundsFolder
            });
        }

        // Each call adds a button only when no button of that type exists, so a user's renamed
        // Steam button is kept rather than duplicated.
        EnsureDefaultButton(currentButtons, CalmezoButtonType.Steam, "Steam", "Assets/IconPng/steamtranwhite.png");
        EnsureDefaultButton(currentButtons, CalmezoButtonType.Sounds, "Sonidos", "Assets/Icons/settings.png", CalmezoStorageService.SoundsFolder);
        EnsureDefaultButton(currentButtons, CalmezoButtonType.Stats, "Stats", "Assets/Performance/cpu.png");
        MoveStatsButtonFirst(currentButtons);

        CalmezoStorageService.NormalizeButtonsForStorage(currentButtons);
        return currentButtons;
    }

    /// <summary>
    /// Only the first Stats button moves. When it is missing or already at index 0, the list is
    /// left as it was; for example, [Steam, Sonidos, Stats] becomes [Stats, Steam, Sonidos].
    /// </summary>
    private static void MoveStatsButtonFirst(List<CalmezoTopButtonSetting> buttons)
    {
        var statsButton = buttons.FirstOrDefault(button => button.Type == CalmezoButtonType.Stats);
        if (statsButton == null)
        {
            return;
        }

        var index = buttons.IndexOf(statsButton);
        if (index <= 0)
        {
            return;
        }

        buttons.RemoveAt(index);
        buttons.Insert(0, statsButton);
    }

    /// <summary>
    /// Titles are matched ignoring case and override whatever Type was stored, and titles not
    /// listed keep their stored type. Sounds buttons also have SourceFolder reset to the storage
    /// sounds folder, replacing any other folder they pointed to.
    /// </summary>
    private static void NormalizeButtonTypesAfterEnumMigration(List<CalmezoTopButtonSetting> buttons)
    {
        foreach (var button in buttons)
        {
            if (button.Title.Equals("Sonidos", StringComparison.OrdinalIgnoreCase) ||
                button.Title.Equals("Sonido", StringComparison.OrdinalIgnoreCase))
            {
                button.Type = CalmezoButtonType.Sounds;
                button.SourceFolder = CalmezoStorageService.SoundsFolder;
            }
            else if (button.Title.Equals("PC Games", StringComparison.OrdinalIgnoreCase) ||
                     button.Title.Equals("Juegos PC", StringComparison.OrdinalIgnoreCase))
            {
                button.Type = CalmezoButtonType.PCGames;
            }
            else if (button.Title.Equals("Epic", StringComparison.OrdinalIgnoreCase) ||
                     button.Title.Equals("Epic Games", StringComparison.OrdinalIgnoreCase))
            {
                button.Type = CalmezoButtonType.Epic;
            }
            else if (button.Title.Equals("Stats", StringComparison.OrdinalIgnoreCase) ||
                     button.Title.Equals("Estadisticas", StringComparison.OrdinalIgnoreCase) ||
                     button.Title.Equals("Estadísticas", StringComparison.OrdinalIgnoreCase) ||
                     button.Title.Equals("Rendimiento", StringComparison.OrdinalIgnoreCase))
            {
                button.Type = CalmezoButtonType.Stats;
            }
        }
    }

    private static void RemoveDuplicateButtonsAfterMigration(List<CalmezoTopButtonSetting> buttons)
    {
        // Buttons are grouped on "Type|Title" ignoring case, and the one with the most children
        // survives. Ties go to one with an icon, since true sorts above false. Example: two Steam
        // entries with 0 and 3 children keep the one with 3.
        var uniqueButtons = buttons
            .GroupBy(button => $"{button.Type}|{button.Title}", StringComparer.OrdinalIgnoreCase)
            .Select(group => group
                .OrderByDescending(button => button.Children.Count)
                .ThenByDescending(button => !string.IsNullOrWhiteSpace(button.IconPath))
                .First())
            .ToList();

        // Equal counts mean no duplicates, so the list and its order stay untouched. Otherwise the
        // rebuilt list follows the order in which each key first appeared.
        if (uniqueButtons.Count == buttons.Count)
        {
            return;
        }

        buttons.Clear();
        buttons.AddRange(uniqueButtons);
    }

    /// <summary>
    /// The relative asset path is resolved against the current directory and then copied into
    /// storage, so the stored IconPath points at the storage copy.
    /// </summary>
    private static void EnsureDefaultButton(List<CalmezoTopButtonSetting> buttons, CalmezoButtonType type, string title, string iconPath, string sourceFolder = "")
    {
        if (buttons.Any(button => button.Type == type))
        {
            return;
        }

        buttons.Add(new CalmezoTopButtonSetting
        {
            Title = title,
            Type = type,
            IconPath = CalmezoStorageService.CopyIconToStorage(Path.Combine(AppContext.BaseDirectory, iconPath)),
            SourceFolder = sourceFolder
        });
    }

    /// <summary>
    /// Children are built eagerly for each setting, so every call rereads the game sources and
    /// rescans the folders.
    /// </summary>
    public ObservableCollection<CalmezoTopButtonViewModel> BuildDeck(IReadOnlyList<CalmezoTopButtonSetting> settings)
    {
        var deck = new ObservableCollection<CalmezoTopButtonViewModel>();
        foreach (var setting in settings)
        {
            deck.Add(new CalmezoTopButtonViewModel
            {
                Id = setting.Id,
                Title = setting.Title,
                IconPath = ResolveIcon(setting.IconPath),
                Type = setting.Type,
                Children = BuildChildren(setting)
            });
        }

        return deck;
    }

    /// <summary>
    /// Stats buttons get no children. Any type not matched here copies its stored children
    /// directly, passing only their icons through ResolveIcon.
    /// </summary>
    public ObservableCollection<CalmezoButtonViewModel> BuildChildren(CalmezoTopButtonSetting button)
    {
        return button.Type switch
        {
            CalmezoButtonType.Steam => BuildSteamChildren(),
            CalmezoButtonType.Epic => BuildEpicChildren(),
            CalmezoButtonType.PCGames => BuildPcGamesChildren(),
            CalmezoButtonType.Stats => [],
            CalmezoButtonType.Sounds => BuildSoundChildren(button),
            CalmezoButtonType.Folder => BuildFolderChildren(button),
            _ => new ObservableCollection<CalmezoButtonViewModel>(button.Children.Select(child => new CalmezoButtonViewModel
            {
                Id = child.Id,
                Title = child.Title,
                IconPath = ResolveIcon(child.IconPath),
                TargetPath = child.TargetPath,
                Action = child.Action
            }))
        };
    }

    /// <summary>
    /// A blank TargetPath does nothing. Actions are compared ignoring case. Any other action,
    /// including "file", falls through to opening an existing file or folder through the shell, and
    /// a missing path is ignored. Launch errors are caught and written to debug output, so the
    /// caller never sees them.
    /// </summary>
    public void Execute(CalmezoButtonViewModel item)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(item.TargetPath))
            {
                return;
            }

            if (item.Action.Equals("steam", StringComparison.OrdinalIgnoreCase))
            {
                Process.Start(new ProcessStartInfo($"steam://rungameid/{item.TargetPath}") { UseShellExecute = true });
                return;
            }

            if (item.Action.Equals("sound", StringComparison.OrdinalIgnoreCase))
            {
                // The clip plays locally first, and then the same path goes to
                // CalmezoVoipSoundBridge without waiting on the returned task.
                _audioService.PlaySound(item.TargetPath);
                CalmezoVoipSoundBridge.TrySendSoundAsync(item.TargetPath);
                return;
            }

            if (item.Action.Equals("epic", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrWhiteSpace(item.TargetPath))
                {
                    // TargetPath is the Epic AppName in this branch. Games without an AppName were
                    // given the "file" action and reach the file check below instead.
                    Process.Start(new ProcessStartInfo($"com.epicgames.launcher://apps/{item.TargetPath}?action=launch&silent=true") { UseShellExecute = true });
                }

                return;
            }

            if (File.Exists(item.TargetPath) || Directory.Exists(item.TargetPath))
            {
                Process.Start(new ProcessStartInfo(item.TargetPath) { UseShellExecute = true });
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[Calmezo] No se pudo ejecutar {item.Title}: {ex.Message}");
        }
    }

    private static ObservableCollection<CalmezoButtonViewModel> BuildSteamChildren()
    {
        // Games without an AppId are dropped, and repeats of an AppId keep the first cached entry.
        // The rest are sorted by name and capped at 48 buttons.
        var games = SteamHelper.ObtenerJuegosDesdeCache()
            .Where(game => !string.IsNullOrWhiteSpace(game.AppId))
            .GroupBy(game => game.AppId)
            .Select(group => group.First())
            .OrderBy(game => game.Name)
            .Take(48)
            .Select(game => new CalmezoButtonViewModel
            {
                Id = game.AppId,
                Title = game.Name,
                IconPath = ResolveIcon(game.IconPath),
                TargetPath = game.AppId,
                Action = "steam"
            });

        return new ObservableCollection<CalmezoButtonViewModel>(games);
    }

    private static ObservableCollection<CalmezoButtonViewModel> BuildEpicChildren()
    {
        // Games are grouped on AppName, or DisplayName when AppName is blank, ignoring case. An
        // entry with no AppName becomes a "file" button on its ExePath, or on an empty path that
        // Execute then ignores.
        var games = EpicGamesService.Games
            .Where(game => !string.IsNullOrWhiteSpace(game.DisplayName))
            .GroupBy(game => string.IsNullOrWhiteSpace(game.AppName) ? game.DisplayName : game.AppName, StringComparer.OrdinalIgnoreCase)
            .Select(group => group.First())
            .OrderBy(game => game.DisplayName)
            .Take(48)
            .Select(game => new CalmezoButtonViewModel
            {
                Id = string.IsNullOrWhiteSpace(game.AppName) ? game.DisplayName : game.AppName,
                Title = game.DisplayName,
                IconPath = ResolveIcon(EpicGamesService.EnsureIconPath(game)),
                TargetPath = string.IsNullOrWhiteSpace(game.AppName) ? game.ExePath ?? string.Empty : game.AppName,
                Action = string.IsNullOrWhiteSpace(game.AppName) ? "file" : "epic"
            });

        return new ObservableCollection<CalmezoButtonViewModel>(games);
    }

    private static ObservableCollection<CalmezoButtonViewModel> BuildPcGamesChildren()
    {
        // Every section's games are flattened into one list and deduplicated by Id. The Id is
        // stored as 32 hex digits without hyphens, and the list is capped at 48 buttons like the
        // others.
        var games = PCGameHelper.CargarSeccionesJuegos()
            .SelectMany(section => section.Juegos)
            .Where(game => !string.IsNullOrWhiteSpace(game.Nombre))
            .GroupBy(game => game.Id)
            .Select(group => group.First())
            .OrderBy(game => game.Nombre)
            .Take(48)
            .Select(game => new CalmezoButtonViewModel
            {
                Id = game.Id.ToString("N"),
                Title = game.Nombre,
                IconPath = ResolveIcon(game.IconPath),
                TargetPath = game.RutaEjecutable ?? string.Empty,
                Action = "file"
            });

        return new ObservableCollection<CalmezoButtonViewModel>(games);
    }

    /// <summary>
    /// Both lists are compared against file extensions ignoring case, so ".MP3" also matches.
    /// </summary>
    private static readonly string[] SoundExtensions = [".mp3", ".wav", ".ogg", ".flac", ".m4a", ".aac", ".wma"];
    private static readonly string[] ImageExtensions = [".png", ".jpg", ".jpeg", ".webp", ".ico"];
    /// <summary>
    /// Each CalmezoService instance owns one audio service, which is why Execute is an instance
    /// method while the builders are static.
    /// </summary>
    private readonly CalmezoAudioService _audioService = new();

    private static ObservableCollection<CalmezoButtonViewModel> BuildSoundChildren(CalmezoTopButtonSetting button)
    {
        if (string.IsNullOrWhiteSpace(button.SourceFolder) || !Directory.Exists(button.SourceFolder))
        {
            return [];
        }

        // Stored children supply custom icons keyed by their file path, ignoring case. Sound files
        // with no stored entry fall back through ResolveIcon.
        var customIcons = button.Children
            .Where(child => !string.IsNullOrWhiteSpace(child.TargetPath))
            .ToDictionary(child => child.TargetPath, child => child.IconPath, StringComparer.OrdinalIgnoreCase);

        // Only top-level files are scanned, and they are sorted by name without extension. New
        // files in the folder show up on the next build without being saved anywhere.
        var sounds = Directory.EnumerateFiles(button.SourceFolder, "*.*", SearchOption.TopDirectoryOnly)
            .Where(path => SoundExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase))
            .OrderBy(Path.GetFileNameWithoutExtension)
            .Select(path => new CalmezoButtonViewModel
            {
                Id = path,
                Title = Path.GetFileNameWithoutExtension(path),
                IconPath = ResolveIcon(customIcons.TryGetValue(path, out var customIcon) ? customIcon : string.Empty),
                TargetPath = path,
                Action = "sound"
            });

        return new ObservableCollection<CalmezoButtonViewModel>(sounds);
    }

    private static ObservableCollection<CalmezoButtonViewModel> BuildFolderChildren(CalmezoTopButtonSetting button)
    {
        if (string.IsNullOrWhiteSpace(button.SourceFolder) || !Directory.Exists(button.SourceFolder))
        {
            return [];
        }

        // Every file is listed whatever its extension, images included. For example, a folder
        // holding game.exe and game.png yields two buttons, and both use game.png as their icon.
        var files = Directory.EnumerateFiles(button.SourceFolder, "*.*", SearchOption.TopDirectoryOnly)
            .OrderBy(Path.GetFileNameWithoutExtension)
            .Select(path => new CalmezoButtonViewModel
            {
                Id = path,
                Title = Path.GetFileNameWithoutExtension(path),
                IconPath = ResolveIcon(FindSiblingIcon(path)),
                TargetPath = path,
                Action = "file"
            });

        return new ObservableCollection<CalmezoButtonViewModel>(files);
    }

    /// <summary>
    /// An existing path is returned as given. A blank or missing one falls back to the settings
    /// icon under the current directory, and to an empty string if that file is also absent.
    /// </summary>
    private static string ResolveIcon(string? iconPath)
    {
        if (!string.IsNullOrWhiteSpace(iconPath) && File.Exists(iconPath))
        {
            return iconPath;
        }

        var fallback = Path.Combine(AppContext.BaseDirectory, "Assets/Icons/settings.png");
        return File.Exists(fallback) ? fallback : string.Empty;
    }

    /// <summary>
    /// Candidates are tried in the order of ImageExtensions, and the first one that exists wins.
    /// For example, C:\x\a.exe checks a.png, then a.jpg, and so on, and a root path with no
    /// directory returns empty.
    /// </summary>
    private static string FindSiblingIcon(string filePath)
    {
        var folder = Path.GetDirectoryName(filePath);
        var name = Path.GetFileNameWithoutExtension(filePath);
        if (folder == null)
        {
            return string.Empty;
        }

        return ImageExtensions
            .Select(ext => Path.Combine(folder, name + ext))
            .FirstOrDefault(File.Exists) ?? string.Empty;
    }
}
