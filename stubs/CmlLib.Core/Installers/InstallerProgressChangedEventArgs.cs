// Stand-in for the CmlLib.Core package (not served by any registry here).
namespace CmlLib.Core.Installers
{
    /// <summary>One install task (file) reached, out of the total.</summary>
    public class InstallerProgressChangedEventArgs : EventArgs
    {
        public InstallerProgressChangedEventArgs(int totalTasks, int progressedTasks, string? name)
        {
            TotalTasks = totalTasks;
            ProgressedTasks = progressedTasks;
            Name = name;
        }

        public int TotalTasks { get; }
        public int ProgressedTasks { get; }
        public string? Name { get; }
    }
}
