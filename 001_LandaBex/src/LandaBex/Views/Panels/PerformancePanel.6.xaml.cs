/*
 * Builds the page's two item templates from XAML text at runtime and registers them in the page's
 * Resources before the page's own markup is loaded. One template draws a startup entry as an icon,
 * a stack of text lines, and a toggle with a remove button. The other draws a port group as an
 * expander whose body repeats one five-column row per port. Both strings are parsed by
 * XamlReader.Load in the constructor, so a malformed string throws there rather than when a list
 * is displayed.
 */
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Models.Performance;
using LandaBex.Services;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

namespace LandaBex.Views.Panels;

public sealed partial class PerformancePanel : Page
{
    /// <summary>
    /// These root-element attributes are spliced into both template strings. XamlReader.Load needs
    /// the default presentation namespace declared on the root, or the text cannot be mapped to
    /// WinUI types and parsing fails.
    /// </summary>
    private const string TemplateNamespaces =
        "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
        "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"";

    // Card of one startup entry (StartupProgramModel).
    private const string StartupProgramTemplateXaml =
        "<DataTemplate " + TemplateNamespaces + ">" +
        "  <Border Padding=\"12\" CornerRadius=\"8\">" +
        "    <Grid ColumnSpacing=\"12\">" +
        "      <Grid.ColumnDefinitions>" +
        "        <ColumnDefinition Width=\"Auto\"/>" +
        "        <ColumnDefinition Width=\"*\"/>" +
        "        <ColumnDefinition Width=\"Auto\"/>" +
        "      </Grid.ColumnDefinitions>" +
        "      <StackPanel Grid.Column=\"2\" Spacing=\"4\" VerticalAlignment=\"Center\">" +
        "        <ToggleSwitch IsOn=\"{Binding IsEnabled, Mode=OneWay}\" IsEnabled=\"{Binding CanToggle, Mode=OneWay}\"/>" +
        "        <Button Visibility=\"{Binding CanRemove, Mode=OneTime, Converter={StaticResource BoolToVisibilityConverter}}\">" +
        "          <SymbolIcon Symbol=\"Delete\"/>" +
        "        </Button>" +
        "      </StackPanel>" +
        "      <StackPanel Grid.Column=\"1\" Spacing=\"2\">" +
        "        <TextBlock Text=\"{Binding Source, Mode=OneTime}\" Opacity=\"0.7\"/>" +
        "        <TextBlock Text=\"{Binding ProtectionText, Mode=OneTime}\" TextWrapping=\"Wrap\"/>" +
        "        <TextBlock Text=\"{Binding ToggleHelpText, Mode=OneTime}\" TextWrapping=\"Wrap\" Opacity=\"0.7\"/>" +
        "        <TextBlock Text=\"{Binding Command, Mode=OneTime}\" TextTrimming=\"CharacterEllipsis\"/>" +
        "        <TextBlock Text=\"{Binding FileInfoText, Mode=OneTime}\" Opacity=\"0.7\"/>" +
        "        <TextBlock Text=\"{Binding Detail, Mode=OneTime}\" TextWrapping=\"Wrap\"/>" +
        "        <TextBlock Text=\"{Binding Name, Mode=OneTime}\" FontWeight=\"SemiBold\"/>" +
        "        <TextBlock Text=\"{Binding StatusText, Mode=OneTime}\"/>" +
        "      </StackPanel>" +
        "      <Image Grid.Column=\"0\" Width=\"32\" Height=\"32\" VerticalAlignment=\"Top\" " +
        "             Source=\"{Binding IconPath, Mode=OneTime, Converter={StaticResource ImageConverter}}\"/>" +
        "    </Grid>" +
        "  </Border>" +
        "</DataTemplate>";

    // Expandable group of network ports (NetworkPortGroupMetricModel) with one row per port (NetworkPortMetricModel).
    private const string NetworkPortGroupTemplateXaml =
        "<DataTemplate " + TemplateNamespaces + ">" +
        "  <Expander HorizontalAlignment=\"Stretch\" HorizontalContentAlignment=\"Stretch\" " +
        "            IsExpanded=\"{Binding IsExpanded, Mode=TwoWay}\">" +
        "    <Expander.Header>" +
        "      <Grid ColumnSpacing=\"12\">" +
        "        <Grid.ColumnDefinitions>" +
        "          <ColumnDefinition Width=\"*\"/>" +
        "          <ColumnDefinition Width=\"Auto\"/>" +
        "        </Grid.ColumnDefinitions>" +
        "        <StackPanel Spacing=\"2\">" +
        "          <TextBlock Text=\"{Binding Title, Mode=OneWay}\" FontWeight=\"SemiBold\"/>" +
        "          <TextBlock Text=\"{Binding Subtitle, Mode=OneWay}\" Opacity=\"0.7\"/>" +
        "        </StackPanel>" +
        "        <StackPanel Grid.Column=\"1\" Orientation=\"Horizontal\" Spacing=\"8\" VerticalAlignment=\"Center\">" +
        "          <TextBlock Text=\"{Binding CountText, Mode=OneWay}\"/>" +
        "          <TextBlock Text=\"{Binding SortScore, Mode=OneWay}\" Opacity=\"0.7\"/>" +
        "        </StackPanel>" +
        "      </Grid>" +
        "    </Expander.Header>" +
        "    <ItemsRepeater ItemsSource=\"{Binding Items, Mode=OneTime}\">" +
        "      <ItemsRepeater.ItemTemplate>" +
        "        <DataTemplate>" +
        "          <Grid ColumnSpacing=\"12\" Padding=\"0,4\">" +
        "            <Grid.ColumnDefinitions>" +
        "              <ColumnDefinition Width=\"60\"/>" +
        "              <ColumnDefinition Width=\"*\"/>" +
        "              <ColumnDefinition Width=\"*\"/>" +
        "              <ColumnDefinition Width=\"120\"/>" +
        "              <ColumnDefinition Width=\"*\"/>" +
        "            </Grid.ColumnDefinitions>" +
        "            <TextBlock Grid.Column=\"0\" Text=\"{Binding Protocol, Mode=OneTime}\"/>" +
        "            <TextBlock Grid.Column=\"1\" Text=\"{Binding LocalText, Mode=OneTime}\" TextTrimming=\"CharacterEllipsis\"/>" +
        "            <TextBlock Grid.Column=\"2\" Text=\"{Binding RemoteText, Mode=OneTime}\" TextTrimming=\"CharacterEllipsis\"/>" +
        "            <TextBlock Grid.Column=\"3\" Text=\"{Binding State, Mode=OneTime}\"/>" +
        "            <TextBlock Grid.Column=\"4\" Text=\"{Binding OwnerText, Mode=OneTime}\" TextTrimming=\"CharacterEllipsis\"/>" +
        "          </Grid>" +
        "        </DataTemplate>" +
        "      </ItemsRepeater.ItemTemplate>" +
        "    </ItemsRepeater>" +
        "  </Expander>" +
        "</DataTemplate>";

    public PerformancePanel()
    {
        // The text lines use OneTime bindings, so later changes to an entry's Name, StatusText and
        // the rest do not refresh the card. The toggle follows IsEnabled and CanToggle OneWay and
        // never writes back. Grid.Column, not markup order, places the image left, the texts in
        // the middle and the controls on the right. The converters named by StaticResource are not
        // defined in the string, so they must be found by resource lookup when the template loads
        // or is applied.
        this.Resources["StartupProgramTemplate"] = (DataTemplate)XamlReader.Load(StartupProgramTemplateXaml);
        // The expander's IsExpanded is TwoWay, so opening or closing a group writes back to the
        // model, while the header texts follow the model OneWay. In each row, Protocol and State
        // take fixed widths of 60 and 120, and the three star columns split the rest equally. At
        // 780 wide, minus 48 of column spacing, each gets (780 - 48 - 60 - 120) / 3 = 184.
        this.Resources["NetworkPortGroupTemplate"] = (DataTemplate)XamlReader.Load(NetworkPortGroupTemplateXaml);
        // This runs after both templates are in Resources, so their keys already exist while the
        // page's markup loads. Reversing the order would leave any lookup made during that load
        // without them.
        this.InitializeComponent();
    }
}
