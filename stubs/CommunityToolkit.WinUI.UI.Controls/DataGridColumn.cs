// Stand-in for the CommunityToolkit.WinUI.UI.Controls.DataGrid package, which no registry here serves.
// Written from the app's callers: <controls:DataGridTextColumn Header="Nombre" Binding="{Binding Name}"/>, e.Column.Header.
using Microsoft.UI.Xaml;

namespace CommunityToolkit.WinUI.UI.Controls
{
    /// <summary>A column of a DataGrid: a header and the way its cells show and edit an item.</summary>
    public abstract class DataGridColumn : DependencyObject
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(DataGridColumn), new PropertyMetadata(null));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>Element that shows the cell's value; its DataContext is the row's item.</summary>
        internal abstract FrameworkElement CreateDisplayElement();

        /// <summary>Element that edits the cell's value; null when the column can't be edited.</summary>
        internal abstract FrameworkElement CreateEditingElement();

        /// <summary>Writes the edited value back to the item.</summary>
        internal abstract void CommitEdit(FrameworkElement editingElement);
    }
}
