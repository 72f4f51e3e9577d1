/*
 * A node in a file tree whose children sit in an observable collection. Directories have no
 * extension, and a file counts as configurable when its lowercased extension is one of five text
 * formats; for example "Server.INI" gives ".ini" and true.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace LandaBex.Domain;

public class FileTreeNodeDto
{
    public string Name { get; set; }
    public string FullPath { get; set; }
    public bool IsDirectory { get; set; }
    /// <summary>
    /// Set from outside, separately from EsArchivoConfigurable, which is computed from the name.
    /// </summary>
    public bool EsConfigurable { get; set; }

    public string Extension =>
        IsDirectory || string.IsNullOrWhiteSpace(Name)
            ? string.Empty
            : Path.GetExtension(Name).ToLowerInvariant();

    public bool EsArchivoConfigurable =>
        Extension switch
        {
            ".cfg" => true,
            ".ini" => true,
            ".json" => true,
            ".xml" => true,
            ".txt" => true,
            _ => false
        };

    public ObservableCollection<FileTreeNodeDto> Children { get; set; } = new();
}
