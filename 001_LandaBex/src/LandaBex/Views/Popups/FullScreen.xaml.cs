/*
 * A page that holds a full-screen grid and hands it out through GetContainer for callers to fill.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace LandaBex.Views.Popups;

public sealed partial class FullScreen : Page
{
    public FullScreen()
    {
        InitializeComponent();
    }
    public Grid GetContainer() => RootFullscreenGrid;
}
