// Stand-in for the CommunityToolkit.WinUI.UI.Controls.DataGrid package, which no registry here serves.
// Written from the app's callers: e.Row.DataContext is the edited item.
using Microsoft.UI.Xaml.Controls;

namespace CommunityToolkit.WinUI.UI.Controls
{
    /// <summary>One row of a DataGrid: a cell per column; its DataContext is the row's item.</summary>
    public class DataGridRow : Grid
    {
        internal DataGridRow()
        {
        }
    }
}
