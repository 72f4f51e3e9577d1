// Stand-in for the CommunityToolkit.WinUI.UI.Controls.DataGrid package, which no registry here serves.
// Written from the app's callers: e.EditAction, e.Row.DataContext, e.EditingElement, e.Column.Header.
using System;
using Microsoft.UI.Xaml;

namespace CommunityToolkit.WinUI.UI.Controls
{
    public class DataGridCellEditEndingEventArgs : EventArgs
    {
        public DataGridCellEditEndingEventArgs(DataGridColumn column, DataGridRow row, FrameworkElement editingElement, DataGridEditAction editAction)
        {
            Column = column;
            Row = row;
            EditingElement = editingElement;
            EditAction = editAction;
        }

        /// <summary>Column of the edited cell.</summary>
        public DataGridColumn Column { get; }

        /// <summary>Row of the edited cell; its DataContext is the item.</summary>
        public DataGridRow Row { get; }

        /// <summary>The editor shown in the cell (a TextBox for a text column).</summary>
        public FrameworkElement EditingElement { get; }

        public DataGridEditAction EditAction { get; }
    }
}
