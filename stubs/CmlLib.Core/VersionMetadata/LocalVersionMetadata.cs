// Stand-in for the CmlLib.Core package (not served by any registry here): one version found in the
// game directory's versions folder.
namespace CmlLib.Core.VersionMetadata
{
    public class LocalVersionMetadata
    {
        internal LocalVersionMetadata(string name, string? type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        /// <summary>The "type" field of the version file: release, snapshot, old_beta, ...</summary>
        public string? Type { get; }
    }
}
