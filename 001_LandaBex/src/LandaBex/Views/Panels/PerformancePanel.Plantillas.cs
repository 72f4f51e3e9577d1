/*
 * Builds list item templates at runtime by wrapping XAML markup strings in a DataTemplate root and
 * parsing them with XamlReader. Three factories describe the layouts for drive metrics, fan curve
 * points and fan visuals, and all share one loader, so the namespace declarations are kept in one
 * place. Most fields bind OneTime and are read once per item, while the used-space bar and the fan
 * angle bind OneWay so they can follow later changes.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;

namespace LandaBex.Views.Panels;

public sealed partial class PerformancePanel : Page
{
    // Item templates and data binding for the Performance Panel.

    private const string TemplateNamespaces =
        "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
        "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";

    /// <summary>
    /// The content must be well-formed markup, because it is concatenated raw between the
    /// DataTemplate tags.
    /// </summary>
    private static DataTemplate LoadItemTemplate(string content)
    {
        // Without the default and x namespaces on the root element, the parser cannot resolve the
        // element names. The cast always holds, since the root element is always DataTemplate.
        return (DataTemplate)XamlReader.Load(
            "<DataTemplate " + TemplateNamespaces + ">" + content + "</DataTemplate>");
    }

    // Template for a DiskMetricModel item.
    private static DataTemplate CreateDiskMetricTemplate()
    {
        // ProgressBar's default range is 0 to 100, so UsedPercent is a percentage, for example
        // 42.5 fills 42.5% of the bar.
        return LoadItemTemplate(
            "<Border>" +
                "<StackPanel>" +
                    "<TextBlock Text=\"{Binding KindText, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding DisplayName, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding HealthText, Mode=OneTime}\"/>" +
                    "<ProgressBar Value=\"{Binding UsedPercent, Mode=OneWay}\"/>" +
                    "<TextBlock Text=\"{Binding SizeText, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding FreeText, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding ReadText, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding WriteText, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding DetailText, Mode=OneTime}\"/>" +
                "</StackPanel>" +
            "</Border>");
    }

    // Template for a GpuFanCurvePoint item.
    private static DataTemplate CreateGpuFanCurvePointTemplate()
    {
        // The star column takes the remaining width and the Auto column fits the percent text,
        // which pushes the percent to the right edge.
        return LoadItemTemplate(
            "<Grid>" +
                "<Grid.ColumnDefinitions>" +
                    "<ColumnDefinition Width=\"*\"/>" +
                    "<ColumnDefinition Width=\"Auto\"/>" +
                "</Grid.ColumnDefinitions>" +
                "<TextBlock Text=\"{Binding TemperatureText, Mode=OneTime}\"/>" +
                "<TextBlock Grid.Column=\"1\" Text=\"{Binding FanPercentText, Mode=OneTime}\"/>" +
            "</Grid>");
    }

    // Template for a GpuFanVisualModel item; the fan image spins by SpinAngle.
    private static DataTemplate CreateGpuFanVisualTemplate()
    {
        // An origin of 0.5,0.5 makes the image rotate around its centre rather than its top-left
        // corner.
        return LoadItemTemplate(
            "<Border>" +
                "<StackPanel>" +
                    "<Image Source=\"{Binding ImagePath, Mode=OneWay, Converter={StaticResource ImageConverter}}\" RenderTransformOrigin=\"0.5,0.5\">" +
                        "<Image.RenderTransform>" +
                            "<RotateTransform Angle=\"{Binding SpinAngle, Mode=OneWay}\"/>" +
                        "</Image.RenderTransform>" +
                    "</Image>" +
                    "<TextBlock Text=\"{Binding Name, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding SpeedText, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding PercentText, Mode=OneTime}\"/>" +
                "</StackPanel>" +
            "</Border>");
    }
}
