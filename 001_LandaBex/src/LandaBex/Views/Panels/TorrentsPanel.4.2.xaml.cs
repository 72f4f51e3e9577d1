using System.ComponentModel;
using LandaBex.Exclusives;
using LandaBex.Models;
using LandaBex.Services;
using LandaBex.Utils;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace LandaBex.Views.Panels;

public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
{
}
