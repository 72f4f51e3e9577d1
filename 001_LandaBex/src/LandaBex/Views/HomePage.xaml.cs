/*
 * Code-behind for a page that sets its RequestedTheme from AppSettingsService.ApplyCurrentTheme
 * when constructed. RefreshTheme repeats that call later.
 */
using CommunityToolkit.WinUI.UI.Controls;
using System.ComponentModel;
using Microsoft.UI.Xaml;

using Microsoft.UI.Xaml.Controls;

using Microsoft.UI;

using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Text.Json;
using WinRT.Interop;
using LandaBex.Models.Steam;
using Microsoft.UI.Xaml.Input;
using Microsoft.Web.WebView2.Core;

using System.Text.Json.Serialization;
using Microsoft.UI.Xaml.Controls.Primitives;
using HtmlAgilityPack;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.UI.Popups;
using Windows.ApplicationModel.VoiceCommands;

namespace LandaBex.Views;

public sealed partial class HomePage : Page, INotifyPropertyChanged
{
    public HomePage()
    {
        this.InitializeComponent();
        this.RequestedTheme = AppSettingsService.ApplyCurrentTheme();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The theme is applied only here and in the constructor, so after a theme setting change the
    /// page follows it only when this method is called.
    /// </summary>
    public void RefreshTheme()
    {
        this.RequestedTheme = AppSettingsService.ApplyCurrentTheme();
    }
}
