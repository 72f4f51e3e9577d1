// Stand-in for the CommunityToolkit.WinUI.UI.Controls.DataGrid package, which no registry here serves.
// Written from the app's callers: <controls:DataGrid AutoGenerateColumns="False" CellEditEnding="...">
// with <controls:DataGrid.Columns>, and ItemsSource / SelectedItem from code.
// A header row over a ListView of rows; a double tap (or F2) on a cell edits it, Enter or leaving the cell
// commits, Escape cancels; CellEditEnding is raised before the value is written back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Windows.System;

namespace CommunityToolkit.WinUI.UI.Controls
{
    public class DataGrid : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid),
            new PropertyMetadata(null, (d, e) => ((DataGrid)d).OnItemsSourceChanged(e.OldValue as IEnumerable, e.NewValue as IEnumerable)));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(DataGrid),
            new PropertyMetadata(null, (d, e) => ((DataGrid)d).SelectRowOf(e.NewValue)));

        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register(
            nameof(AutoGenerateColumns), typeof(bool), typeof(DataGrid),
            new PropertyMetadata(true, (d, e) => ((DataGrid)d).Rebuild()));

        private readonly Grid _header = new Grid();
        /// <summary>
        /// Only single selection is offered. The toolkit's DataGrid has a SelectionMode property
        /// that defaults to extended selection.
        /// </summary>
        private readonly ListView _list = new ListView { SelectionMode = ListViewSelectionMode.Single };
        private List<DataGridColumn> _shownColumns = new List<DataGridColumn>();
        private bool _syncingSelection;

        // The cell being edited, if any.
        private DataGridRow _editRow;
        private DataGridColumn _editColumn;
        private Border _editCell;
        private FrameworkElement _editor;

        public DataGrid()
        {
            Columns.CollectionChanged += (s, e) => Rebuild();

            var itemStyle = new Style(typeof(ListViewItem));
            itemStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
            itemStyle.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(0)));
            itemStyle.Setters.Add(new Setter(FrameworkElement.MinHeightProperty, 32.0));
            _list.ItemContainerStyle = itemStyle;
            _list.SelectionChanged += List_SelectionChanged;

            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            Grid.SetRow(_list, 1);
            root.Children.Add(_header);
            root.Children.Add(_list);
            Content = root;
        }

        /// <summary>Raised when a cell edit ends, before an edited value is written back to the item.</summary>
        public event EventHandler<DataGridCellEditEndingEventArgs> CellEditEnding;

        /// <summary>The columns declared for the grid.</summary>
        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();

        /// <summary>The items, one row each; a collection that raises CollectionChanged updates the rows.</summary>
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>The item of the selected row, or null.</summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>When no columns are declared, make a text column for each public property of the items.</summary>
        public bool AutoGenerateColumns
        {
            get => (bool)GetValue(AutoGenerateColumnsProperty);
            set => SetValue(AutoGenerateColumnsProperty, value);
        }

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= Items_CollectionChanged;
            if (newItems is INotifyCollectionChanged newNotify)
                newNotify.CollectionChanged += Items_CollectionChanged;
            Rebuild();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            _editRow = null;
            _editColumn = null;
            _editCell = null;
            _editor = null;

            List<object> items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            // Any declared column switches generation off here. In the toolkit's grid, with
            // AutoGenerateColumns true, generated columns are shown alongside the declared ones.
            _shownColumns = Columns.Count > 0 || !AutoGenerateColumns ? Columns.ToList() : GenerateColumns(items.FirstOrDefault());

            _header.Children.Clear();
            _header.ColumnDefinitions.Clear();
            for (int c = 0; c < _shownColumns.Count; c++)
            {
                // Every column takes an equal star share and headers are plain text. There is no
                // column Width, sorting or resizing as the toolkit's grid offers.
                _header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                var title = new TextBlock
                {
                    Text = _shownColumns[c].Header?.ToString() ?? string.Empty,
                    FontWeight = FontWeights.SemiBold,
                    Margin = new Thickness(8, 6, 8, 6),
                    TextTrimming = TextTrimming.CharacterEllipsis,
                };
                Grid.SetColumn(title, c);
                _header.Children.Add(title);
            }

            _syncingSelection = true;
            _list.Items.Clear();
            foreach (object item in items)
                _list.Items.Add(CreateRow(item));
            _syncingSelection = false;

            if (SelectedItem != null && !items.Contains(SelectedItem))
                SelectedItem = null;
            else
                SelectRowOf(SelectedItem);
        }

        private static List<DataGridColumn> GenerateColumns(object sample)
        {
            var generated = new List<DataGridColumn>();
            if (sample == null)
                return generated;
            foreach (PropertyInfo property in sample.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                generated.Add(new DataGridTextColumn
                {
                    Header = property.Name,
                    Binding = new Binding { Path = new PropertyPath(property.Name) },
                });
            }
            return generated;
        }

        private DataGridRow CreateRow(object item)
        {
            var row = new DataGridRow { DataContext = item };
            for (int c = 0; c < _shownColumns.Count; c++)
            {
                DataGridColumn column = _shownColumns[c];
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                var cell = new Border { Child = column.CreateDisplayElement(), Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Transparent) };
                // Editing starts on a double tap or F2 with no check of an IsReadOnly setting,
                // which the toolkit's grid and columns provide.
                cell.DoubleTapped += (s, e) => BeginEdit(row, column, cell);
                cell.KeyDown += (s, e) =>
                {
                    if (e.Key == VirtualKey.F2)
                        BeginEdit(row, column, cell);
                };
                Grid.SetColumn(cell, c);
                row.Children.Add(cell);
            }
            return row;
        }

        private void BeginEdit(DataGridRow row, DataGridColumn column, Border cell)
        {
            if (_editCell == cell)
                return;
            if (_editCell != null)
                EndEdit(DataGridEditAction.Commit);

            FrameworkElement editor = column.CreateEditingElement();
            if (editor == null)
                return;

            _editRow = row;
            _editColumn = column;
            _editCell = cell;
            _editor = editor;

            editor.KeyDown += Editor_KeyDown;
            editor.LostFocus += (s, e) =>
            {
                if (_editor == editor)
                    EndEdit(DataGridEditAction.Commit);
            };
            editor.Loaded += (s, e) =>
            {
                if (editor is Control control)
                    control.Focus(FocusState.Programmatic);
            };
            cell.Child = editor;
        }

        private void Editor_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                e.Handled = true;
                EndEdit(DataGridEditAction.Commit);
            }
            else if (e.Key == VirtualKey.Escape)
            {
                e.Handled = true;
                EndEdit(DataGridEditAction.Cancel);
            }
        }

        private void EndEdit(DataGridEditAction action)
        {
            DataGridRow row = _editRow;
            DataGridColumn column = _editColumn;
            Border cell = _editCell;
            FrameworkElement editor = _editor;
            if (cell == null)
                return;

            _editRow = null;
            _editColumn = null;
            _editCell = null;
            _editor = null;

            // Handlers get no Cancel flag, so the edit ends whatever they do. No BeginningEdit or
            // CellEditEnded event is raised either, unlike in the toolkit's grid.
            CellEditEnding?.Invoke(this, new DataGridCellEditEndingEventArgs(column, row, editor, action));

            if (action == DataGridEditAction.Commit)
                column.CommitEdit(editor);
            cell.Child = column.CreateDisplayElement();
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_syncingSelection)
                return;
            _syncingSelection = true;
            SelectedItem = (_list.SelectedItem as DataGridRow)?.DataContext;
            _syncingSelection = false;
        }

        private void SelectRowOf(object item)
        {
            if (_syncingSelection)
                return;
            _syncingSelection = true;
            _list.SelectedItem = item == null
                ? null
                : _list.Items.OfType<DataGridRow>().FirstOrDefault(r => Equals(r.DataContext, item));
            _syncingSelection = false;
        }
    }
}
