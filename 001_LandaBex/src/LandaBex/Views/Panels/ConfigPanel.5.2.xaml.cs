/*
 * Part of the ConfigPanel page that builds list item templates for PC and Steam games from inline
 * XAML strings, and ties the dock background controls to the settings object. The two template
 * factories parse their strings at runtime with XamlReader, so the game lists can be given a
 * layout from code. ApplyDockBackgroundBindings links an auto size check box and a height slider
 * to _settings. It also makes the slider usable only while auto size is off, with a nested
 * converter that negates a boolean.
 */
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Services;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Media.Imaging;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using Windows.Storage;
using InutilDock;
using static LandaBex.Models.LauncherSettings;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml.Shapes;
using LandaBex.Views.Popups;
using System.Net.NetworkInformation;
using Microsoft.UI.Windowing;
using System.Diagnostics.Metrics;
using System.Text.Encodings.Web;
using WinRT.Interop;
using System.Windows.Input;
using Windows.UI.Text;
using Windows.UI;

using LandaBex.ViewModels;
using Microsoft.UI.Xaml.Data;
using CommunityToolkit.WinUI.UI.Controls;
using WinUIEx;
using Microsoft.Win32;
using MonoTorrent.Client;
using NAudio.CoreAudioApi;
using Newtonsoft.Json.Linq;
using Windows.ApplicationModel.Background;
using System.Threading.Channels;
using static LandaBex.Services.UpdateService;
using Button = Microsoft.UI.Xaml.Controls.Button;
using CheckBox = Microsoft.UI.Xaml.Controls.CheckBox;
using Image = Microsoft.UI.Xaml.Controls.Image;
using KeyEventArgs = Microsoft.UI.Xaml.Input.KeyEventArgs;
using UserControl = Microsoft.UI.Xaml.Controls.UserControl;
using Panel = Microsoft.UI.Xaml.Controls.Panel;
using Application = Microsoft.UI.Xaml.Application;
using Point = Windows.Foundation.Point;
using Path = System.IO.Path;

using static LandaBex.Helpers.ConsoleHelpers;
using MCArxivistaNoGui;
using System.Web;
using Windows.UI.Popups;
using Windows.Management.Core;
using Windows.Security.Cryptography;
using Grid = Microsoft.UI.Xaml.Controls.Grid;
using UIColor = Microsoft.UI.Colors;
using WinColors = Windows.UI.Colors;
using Size = Windows.Foundation.Size;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Web.WebView2.Core;
using System.Text.Json.Serialization;
using Windows.Graphics;
using LandaBex.Views.Panels;
using LandaBex;
using Microsoft.UI.Xaml.Markup;


namespace LandaBex.Views.Panels;

public sealed partial class ConfigPanel : Page
{
    // Item layout for a game detected on the PC.
    private const string PCGameItemTemplateXaml = """
        <DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
            <Grid ColumnSpacing="12" Padding="8">
                <Grid.ColumnDefinitions>
                    <ColumnDefinition Width="Auto"/>
                    <ColumnDefinition Width="Auto"/>
                    <ColumnDefinition Width="*"/>
                    <ColumnDefinition Width="Auto"/>
                </Grid.ColumnDefinitions>
                <CheckBox Grid.Column="0" MinWidth="0" VerticalAlignment="Center"
                          IsChecked="{Binding IsSelected, Mode=TwoWay}"/>
                <Image Grid.Column="1" Width="32" Height="32" VerticalAlignment="Center"
                       Source="{Binding Icono, Mode=OneTime}"/>
                <StackPanel Grid.Column="2" VerticalAlignment="Center">
                    <TextBlock Text="{Binding Nombre, Mode=OneTime}" TextTrimming="CharacterEllipsis"/>
                    <TextBlock Text="{Binding RutaEjecutable, Mode=OneTime}" Opacity="0.7" TextTrimming="CharacterEllipsis"/>
                </StackPanel>
                <TextBlock Grid.Column="3" VerticalAlignment="Center"
                           Text="{Binding TamanoReadable, Mode=OneTime}"/>
            </Grid>
        </DataTemplate>
        """;

    // Item layout for a Steam game.
    private const string SteamGameItemTemplateXaml = """
        <DataTemplate xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation">
            <Grid ColumnSpacing="12" Padding="8">
                <Grid.ColumnDefinitions>
                    <ColumnDefinition Width="Auto"/>
                    <ColumnDefinition Width="Auto"/>
                    <ColumnDefinition Width="*"/>
                </Grid.ColumnDefinitions>
                <CheckBox Grid.Column="0" MinWidth="0" VerticalAlignment="Center"
                          IsChecked="{Binding IsEnabled, Mode=TwoWay}"/>
                <Image Grid.Column="1" Width="32" Height="32" VerticalAlignment="Center"
                       Source="{Binding IconPath, Mode=OneTime}"/>
                <TextBlock Grid.Column="2" VerticalAlignment="Center" TextTrimming="CharacterEllipsis"
                           Text="{Binding Name, Mode=OneTime}"/>
            </Grid>
        </DataTemplate>
        """;

    /// <summary>
    /// Each call parses the string again and returns a new DataTemplate. The default xmlns in the
    /// string is what lets XamlReader resolve Grid, CheckBox and the other element names. OneTime
    /// bindings read Icono, Nombre, RutaEjecutable and TamanoReadable once per item, so later
    /// changes to them are not shown. The TwoWay IsSelected binding writes each check box toggle
    /// back to its item.
    /// </summary>
    private static DataTemplate CreatePCGameItemTemplate()
    {
        // XamlReader.Load throws on malformed XAML, and the cast fails if the root element is not
        // a DataTemplate.
        return (DataTemplate)XamlReader.Load(PCGameItemTemplateXaml);
    }

    /// <summary>
    /// Same approach as the PC template, but with three columns and no size column. The check box
    /// writes to IsEnabled, and IconPath and Name are read once.
    /// </summary>
    private static DataTemplate CreateSteamGameItemTemplate()
    {
        return (DataTemplate)XamlReader.Load(SteamGameItemTemplateXaml);
    }

    // Dock background: auto size toggle and height slider.
    private void ApplyDockBackgroundBindings(CheckBox autoSizeCheckBox, Slider heightSlider)
    {
        // The string path ties the check box to _settings.DockFondoAutoSize in both directions, so
        // toggling the box updates the setting.
        autoSizeCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding
        {
            Source = _settings,
            Path = new PropertyPath("DockFondoAutoSize"),
            Mode = BindingMode.TwoWay
        });

        // The source is the check box itself rather than the setting, so the slider locks the
        // moment the box is clicked. For example, IsChecked true goes through the converter as
        // false, so the slider is disabled; false gives true, so it is enabled.
        heightSlider.SetBinding(Slider.IsEnabledProperty, new Binding
        {
            Source = autoSizeCheckBox,
            Path = new PropertyPath("IsChecked"),
            Mode = BindingMode.OneWay,
            Converter = new InverseBoolConverter()
        });

        // The value stays bound even while the slider is disabled, so DockFondoHeight keeps its
        // last value when auto size is on and shows again when it is turned off.
        heightSlider.SetBinding(Slider.ValueProperty, new Binding
        {
            Source = _settings,
            Path = new PropertyPath("DockFondoHeight"),
            Mode = BindingMode.TwoWay
        });
    }

    private sealed class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Anything that is not the boolean true, including a null IsChecked from an indeterminate
        /// check box, counts as false and becomes true. For example, true gives false, false gives
        /// true, and null gives true.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, string language) => !(value is bool b && b);

        /// <summary>
        /// This applies the same negation on the way back. The IsEnabled binding above is OneWay,
        /// so it never calls this method.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, string language) => !(value is bool b && b);
    }
}
