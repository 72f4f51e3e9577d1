/*
 * Keeps the icon and sound files used by Calmezo button settings in a per-user folder under
 * LocalApplicationData. Files from outside are copied in, and the settings are rewritten to point
 * at the copies. EnsureStorage creates the folders, carries sound files over from an older Sounds
 * subfolder and copies the sounds shipped beside the app. NormalizeButtonsForStorage calls it
 * first and then rewrites every button and child. All copying goes through CopyFile, which reuses
 * an existing file with identical bytes or else picks a numbered name, so repeated runs do not
 * pile up duplicates.
 */
using LandaBex.Models.Calmezo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LandaBex.Services.Calmezo;

public static class CalmezoStorageService
{
    private static readonly string[] SoundExtensions =
    {
        ".mp3", ".wav", ".ogg", ".flac", ".m4a", ".aac", ".wma"
    };

    private static readonly string[] ImageExtensions =
    {
        ".png", ".jpg", ".jpeg", ".webp", ".ico"
    };

    public static string RootFolder { get; } =
        Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Inutil_Launcher",
            "Calmezo");

    public static string SoundsFolder => Path.Combine(RootFolder, "Sonidos");
    public static string IconsFolder => Path.Combine(RootFolder, "Icons");

    public static void EnsureStorage()
    {
        Directory.CreateDirectory(RootFolder);
        Directory.CreateDirectory(SoundsFolder);
        Directory.CreateDirectory(IconsFolder);

        // Runs on every call and copies without deleting the legacy folder. CopyFile's content
        // check keeps repeat runs from making new copies.
        MigrateLegacySoundsFolder();

        CopyBundledSoundsToAppData();
    }

    public static void NormalizeButtonsForStorage(IList<CalmezoTopButtonSetting> buttons)
    {
        EnsureStorage();

        foreach (CalmezoTopButtonSetting button in buttons)
        {
            button.IconPath = CopyIconToStorage(button.IconPath);

            if (button.Type == CalmezoButtonType.Sounds)
            {
                // A source folder already under RootFolder is not copied. Either way SourceFolder
                // is then pointed at SoundsFolder, so after this a Sounds button reads from the
                // shared folder.
                if (!IsInsideAppData(button.SourceFolder))
                    CopySoundFolderToStorage(button.SourceFolder);

                button.SourceFolder = SoundsFolder;
            }

            foreach (CalmezoChildButtonSetting child in button.Children)
            {
                child.IconPath = CopyIconToStorage(child.IconPath);

                // Child targets are copied only for Sounds buttons and only when the file exists.
                // Other button types keep TargetPath as given.
                if (button.Type == CalmezoButtonType.Sounds && File.Exists(child.TargetPath))
                {
                    string copied =
                        CopySoundToStorage(child.TargetPath);

                    if (!string.IsNullOrWhiteSpace(copied))
                        child.TargetPath = copied;
                }
            }
        }
    }

    public static string CopyIconToStorage(string sourcePath)
    {
        if (string.IsNullOrWhiteSpace(sourcePath) ||
            !File.Exists(sourcePath))
        {
            return sourcePath ?? string.Empty;
        }

        // Any file under RootFolder counts, not only IconsFolder, so an icon already stored
        // anywhere in app data stays where it is.
        if (IsInsideAppData(sourcePath))
            return sourcePath;

        string extension = Path.GetExtension(sourcePath);

        if (!ImageExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
            return sourcePath;

        Directory.CreateDirectory(IconsFolder);

        return CopyFile(sourcePath, IconsFolder);
    }

    public static string CopySoundToStorage(string sourcePath)
    {
        if (string.IsNullOrWhiteSpace(sourcePath) ||
            !File.Exists(sourcePath))
        {
            return sourcePath ?? string.Empty;
        }

        // Only SoundsFolder is checked here, so a sound file elsewhere under RootFolder is still
        // copied into SoundsFolder.
        if (IsInsideSoundsFolder(sourcePath))
            return sourcePath;

        string extension = Path.GetExtension(sourcePath);

        if (!SoundExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
            return sourcePath;

        Directory.CreateDirectory(SoundsFolder);

        return CopyFile(sourcePath, SoundsFolder);
    }

    public static void CopySoundFolderToStorage(string sourceFolder)
    {
        if (string.IsNullOrWhiteSpace(sourceFolder) ||
            !Directory.Exists(sourceFolder))
        {
            return;
        }

        // Only the top level is scanned, and subfolders are ignored.
        foreach (string file in Directory
            .EnumerateFiles(sourceFolder, "*.*", SearchOption.TopDirectoryOnly)
            .Where(path => SoundExtensions.Contains(
                Path.GetExtension(path),
                StringComparer.OrdinalIgnoreCase)))
        {
            CopySoundToStorage(file);
        }
    }

    private static void CopyBundledSoundsToAppData()
    {
        string bundledSoundsFolder =
            Path.Combine(AppContext.BaseDirectory, "Assets", "Sonidos");

        CopySoundFolderToStorage(bundledSoundsFolder);
    }

    private static void MigrateLegacySoundsFolder()
    {
        string legacyFolder =
            Path.Combine(RootFolder, "Sounds");

        if (!Directory.Exists(legacyFolder))
            return;

        Directory.CreateDirectory(SoundsFolder);

        foreach (string file in Directory
            .EnumerateFiles(legacyFolder, "*.*", SearchOption.TopDirectoryOnly)
            .Where(path => SoundExtensions.Contains(
                Path.GetExtension(path),
                StringComparer.OrdinalIgnoreCase)))
        {
            // Names are matched without regard to case, so JOIN.MP3 is skipped as well.
            if (IsLauncherInternalSound(file))
                continue;

            CopyFile(file, SoundsFolder);
        }
    }

    private static bool IsLauncherInternalSound(string path)
    {
        string fileName = Path.GetFileName(path);

    string[] internalSounds =
        {
        "join.mp3",
        "leave.mp3",
        "OnChanel.mp3",
        "sound-muted.mp3",
        "soundx.mp3",
        "Unmute.mp3",
        "videon.mp3",
        "videooff.mp3"
    };

    return internalSounds.Contains(
        fileName,
        StringComparer.OrdinalIgnoreCase
    );
}

    private static string CopyFile(string sourcePath, string destinationFolder)
    {
        string safeName = MakeSafeFileName(Path.GetFileNameWithoutExtension(sourcePath));
        string extension = Path.GetExtension(sourcePath);
        string destination = Path.Combine(destinationFolder, safeName + extension);
        int counter = 1;

        // Tries candidate names until one is free or already holds the same bytes. For example, if
        // rain.mp3 exists with different content, it tries rain_1.mp3, then rain_2.mp3. If
        // rain_1.mp3 matches the source, that path is returned and nothing is copied.
        while (File.Exists(destination) &&
               !FilesAreSame(sourcePath, destination))
        {
            destination = Path.Combine(
                destinationFolder,
                $"{safeName}_{counter}{extension}");

            counter++;
        }

        // The loop may stop on an existing identical file, which is reused rather than
        // overwritten.
        if (!File.Exists(destination))
            File.Copy(sourcePath, destination);

        return destination;
    }

    private static bool IsInsideAppData(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;

        try
        {
            // The trailing separator keeps a sibling such as ...\CalmezoOld\x.png from matching
            // the prefix ...\Calmezo. The comparison ignores case.
            string root = Path.GetFullPath(RootFolder).TrimEnd(Path.DirectorySeparatorChar)
                          + Path.DirectorySeparatorChar;

            string full = Path.GetFullPath(path);

            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            // Paths that GetFullPath rejects are treated as outside the folder.
            return false;
        }
    }

    private static bool IsInsideSoundsFolder(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;

        try
        {
            string root = Path.GetFullPath(SoundsFolder).TrimEnd(Path.DirectorySeparatorChar)
                          + Path.DirectorySeparatorChar;

            string full = Path.GetFullPath(path);

            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        catch
        {
            return false;
        }
    }

    private static bool FilesAreSame(string left, string right)
    {
        try
        {
            FileInfo a = new FileInfo(left);
            FileInfo b = new FileInfo(right);

            // Different lengths settle the question without reading. Otherwise both files are read
            // fully into memory and compared byte by byte.
            if (a.Length != b.Length)
                return false;

            return File.ReadAllBytes(left).AsSpan()
                .SequenceEqual(File.ReadAllBytes(right));
        }
        catch
        {
            // A read error counts as different, which makes CopyFile move on to the next numbered
            // name.
            return false;
        }
    }

    private static string MakeSafeFileName(string name)
    {
        char[] invalid = Path.GetInvalidFileNameChars();
        // Each character that Path reports as invalid in file names becomes '_', and surrounding
        // whitespace is trimmed.
        string safe = new string(name
            .Select(ch => invalid.Contains(ch) ? '_' : ch)
            .ToArray())
            .Trim();

        // An empty or all-whitespace result falls back to a 32-digit hex GUID, so the copy still
        // gets a unique name.
        return string.IsNullOrWhiteSpace(safe)
            ? Guid.NewGuid().ToString("N")
            : safe;
    }
}
