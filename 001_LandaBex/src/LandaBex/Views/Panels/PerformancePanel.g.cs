using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;

namespace LandaBex.Views.Panels
{
    public sealed partial class PerformancePanel
    {
        /// <summary>
        /// Row for a ProcessMetricModel: icon, name, detail, memory, peak memory, CPU and an end button.
        /// </summary>
        private Grid CreateProcessMetricItem()
        {
            var root = new Grid();

            var icon = new Image();
            Bind(icon, Image.SourceProperty, "IconPath", BindingMode.OneTime, LookupConverter("ImageConverter"));
            root.Children.Add(icon);

            var name = new TextBlock();
            Bind(name, TextBlock.TextProperty, "Name", BindingMode.OneTime);
            root.Children.Add(name);

            var detail = new TextBlock();
            Bind(detail, TextBlock.TextProperty, "Detail", BindingMode.OneTime);
            root.Children.Add(detail);

            var memory = new TextBlock();
            Bind(memory, TextBlock.TextProperty, "MemoryText", BindingMode.OneWay);
            root.Children.Add(memory);

            var peakMemory = new TextBlock();
            Bind(peakMemory, TextBlock.TextProperty, "PeakMemoryText", BindingMode.OneWay);
            root.Children.Add(peakMemory);

            var cpu = new TextBlock();
            Bind(cpu, TextBlock.TextProperty, "CpuText", BindingMode.OneWay);
            root.Children.Add(cpu);

            var terminate = new Button();
            Bind(terminate, Control.IsEnabledProperty, "CanTerminate", BindingMode.OneWay);
            root.Children.Add(terminate);

            return root;
        }

        /// <summary>
        /// Checkbox for a CoreAffinityOption; the check state is written back to the option.
        /// </summary>
        private CheckBox CreateCoreAffinityItem()
        {
            var option = new CheckBox();
            Bind(option, ContentControl.ContentProperty, "Label", BindingMode.OneTime);
            Bind(option, ToggleButton.IsCheckedProperty, "IsSelected", BindingMode.TwoWay);
            return option;
        }

        /// <summary>
        /// Selectable row for a ProcessMetricModel.
        /// </summary>
        private Grid CreateProcessSelectionItem()
        {
            var root = new Grid();

            var select = new CheckBox();
            Bind(select, ToggleButton.IsCheckedProperty, "IsAffinityTarget", BindingMode.OneWay);
            root.Children.Add(select);

            var cpu = new TextBlock();
            Bind(cpu, TextBlock.TextProperty, "CpuText", BindingMode.OneWay);
            root.Children.Add(cpu);

            var canTerminate = new TextBlock();
            Bind(canTerminate, TextBlock.TextProperty, "CanTerminate", BindingMode.OneWay);
            root.Children.Add(canTerminate);

            var memory = new TextBlock();
            Bind(memory, TextBlock.TextProperty, "MemoryText", BindingMode.OneWay);
            root.Children.Add(memory);

            var peakMemory = new TextBlock();
            Bind(peakMemory, TextBlock.TextProperty, "PeakMemoryText", BindingMode.OneWay);
            root.Children.Add(peakMemory);

            return root;
        }

        private static void Bind(FrameworkElement target, DependencyProperty property, string path, BindingMode mode, IValueConverter converter = null)
        {
            target.SetBinding(property, new Binding { Path = new PropertyPath(path), Mode = mode, Converter = converter });
        }

        private IValueConverter LookupConverter(string key)
        {
            return (IValueConverter)(Resources.ContainsKey(key) ? Resources[key] : Application.Current.Resources[key]);
        }
    }
}
