// Stand-in for the CommunityToolkit.WinUI.UI.Controls.DataGrid package, which no registry here serves.
// Written from the app's callers: <controls:DataGridTextColumn Header="Nivel" Binding="{Binding Level}"/>.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace CommunityToolkit.WinUI.UI.Controls
{
    /// <summary>A column that shows a value as text and edits it in a TextBox.</summary>
    public class DataGridTextColumn : DataGridColumn
    {
        /// <summary>Binding to the item's value (its Path, Converter and so on are used for every cell).</summary>
        public Binding Binding { get; set; }

        internal override FrameworkElement CreateDisplayElement()
        {
            var text = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Margin = new Thickness(8, 4, 8, 4),
            };
            if (Binding != null)
                text.SetBinding(TextBlock.TextProperty, CopyBinding(BindingMode.OneWay, UpdateSourceTrigger.Default));
            return text;
        }

        internal override FrameworkElement CreateEditingElement()
        {
            var box = new TextBox { VerticalAlignment = VerticalAlignment.Center };
            if (Binding != null)
                box.SetBinding(TextBox.TextProperty, CopyBinding(BindingMode.TwoWay, UpdateSourceTrigger.Explicit));
            return box;
        }

        internal override void CommitEdit(FrameworkElement editingElement)
        {
            (editingElement as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
        }

        // A Binding object can serve one target only, so each cell gets its own copy.
        private Binding CopyBinding(BindingMode mode, UpdateSourceTrigger trigger) => new Binding
        {
            Path = Binding.Path,
            Converter = Binding.Converter,
            ConverterParameter = Binding.ConverterParameter,
            ConverterLanguage = Binding.ConverterLanguage,
            FallbackValue = Binding.FallbackValue,
            TargetNullValue = Binding.TargetNullValue,
            Mode = mode,
            UpdateSourceTrigger = trigger,
        };
    }
}
