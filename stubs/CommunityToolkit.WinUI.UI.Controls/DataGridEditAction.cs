// Stand-in for the CommunityToolkit.WinUI.UI.Controls.DataGrid package, which no registry here serves.
// Written from the app's callers: if (e.EditAction != DataGridEditAction.Commit) return;
namespace CommunityToolkit.WinUI.UI.Controls
{
    /// <summary>How a cell edit ended: kept (Enter, leaving the cell) or dropped (Escape).</summary>
    public enum DataGridEditAction
    {
        Cancel,
        Commit,
    }
}
