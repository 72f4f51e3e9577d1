/*
 * Turns four XAML strings into item templates for the settings lists: manually added game folders,
 * Steam games and two kinds of shortcut buttons. Each public template property is filled once per
 * page instance by passing its string through LoadTemplate, so every ConfigPanel parses its own
 * copies before its constructor body runs. The templates bind to properties of whatever item they
 * display, so each list's items must carry the property names used in its string.
 */
using LandaBex.Models;
using LandaBex.Models.Helper.Graphics;
using LandaBex.Models.Inputs;
using LandaBex.Models.System;
using LandaBex.Models.System.Ressources;
using LandaBex.Utils;
using InutilPanel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using System.ComponentModel;
using Windows.Graphics.DirectX;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using WinUIEx;

namespace LandaBex.Views.Panels
{
    public sealed partial class ConfigPanel : Page
    {
        // Item layout for a manually added game folder (ManualGameFolderItem).
        private const string ManualGameFolderTemplateXaml =
            @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
                <Border>
                    <StackPanel>
                        <ToggleSwitch IsOn=""{Binding AutoScan, Mode=TwoWay}""/>
                        <Button Tag=""{Binding Path=Path, Mode=OneTime}""/>
                        <Button Tag=""{Binding Path=Path, Mode=OneTime}""/>
                        <TextBlock Text=""{Binding DisplayName, Mode=OneTime}""/>
                        <TextBlock Text=""{Binding Path=Path, Mode=OneTime}""/>
                    </StackPanel>
                </Border>
            </DataTemplate>";

        // Item layout for a Steam game (SteamGameItem).
        private const string SteamGameTemplateXaml =
            @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
                <Grid>
                    <Grid.ColumnDefinitions>
                        <ColumnDefinition Width=""Auto""/>
                        <ColumnDefinition Width=""Auto""/>
                        <ColumnDefinition Width=""*""/>
                    </Grid.ColumnDefinitions>
                    <CheckBox Grid.Column=""0"" IsChecked=""{Binding IsEnabled, Mode=TwoWay}""/>
                    <Image Grid.Column=""1"" Source=""{Binding IconSource, Mode=OneWay}""/>
                    <TextBlock Grid.Column=""2"" Text=""{Binding Name, Mode=OneTime}""/>
                </Grid>
            </DataTemplate>";

        // Item layout for a shortcut button (CalmezoButtonViewModel).
        private const string CalmezoButtonTemplateXaml =
            @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
                <Border>
                    <StackPanel>
                        <Image Source=""{Binding IconPath, Mode=OneTime}""/>
                        <TextBlock Text=""{Binding Title, Mode=OneTime}""/>
                    </StackPanel>
                </Border>
            </DataTemplate>";

        // Item layout for a top shortcut button (CalmezoTopButtonViewModel).
        private const string CalmezoTopButtonTemplateXaml =
            @"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"">
                <Border>
                    <StackPanel>
                        <Image Source=""{Binding IconPath, Mode=OneTime}""/>
                        <TextBlock Text=""{Binding Title, Mode=OneTime}""/>
                    </StackPanel>
                </Border>
            </DataTemplate>";

        /// <summary>
        /// The toggle binds TwoWay, so flipping it writes AutoScan back to the folder item; both
        /// buttons carry the folder path in Tag, and the text bindings are OneTime, so later
        /// renames or path changes are not shown.
        /// </summary>
        public DataTemplate ManualGameFolderTemplate { get; } = LoadTemplate(ManualGameFolderTemplateXaml);

        /// <summary>
        /// IsEnabled is written back when the checkbox changes, and the icon is OneWay, so it can
        /// update if the item raises a change notification for IconSource.
        /// </summary>
        public DataTemplate SteamGameTemplate { get; } = LoadTemplate(SteamGameTemplateXaml);

        /// <summary>
        /// Title and icon are OneTime, read when an item is first shown.
        /// </summary>
        public DataTemplate CalmezoButtonTemplate { get; } = LoadTemplate(CalmezoButtonTemplateXaml);

        /// <summary>
        /// Same markup as the shortcut button template, but parsed into a separate template
        /// instance.
        /// </summary>
        public DataTemplate CalmezoTopButtonTemplate { get; } = LoadTemplate(CalmezoTopButtonTemplateXaml);

        /// <summary>
        /// Must be static because instance property initializers cannot call instance members.
        /// </summary>
        private static DataTemplate LoadTemplate(string xaml)
        {
            // XamlReader.Load throws on malformed XAML, and the cast throws if the root element is
            // not a DataTemplate.
            return (DataTemplate)XamlReader.Load(xaml);
        }
    }
}
