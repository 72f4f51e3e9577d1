/*
 * Part of the config panel that supplies list helpers, controller-mapping conversion, runtime item
 * templates and dock background bindings. CachedLambdas keeps static delegate slots next to a
 * singleton whose instance methods match their signatures, such as monitor labels and drive
 * readiness checks. ControllerMappingScope carries the current system, device and settings, so it
 * can pick out other pairs' mappings and turn rows into saved mappings. The button templates are
 * parsed from inline XAML strings on each call. BindDockFondoControls copies the dock background
 * settings into a checkbox and slider, then writes the user's later changes back.
 */
using LandaBex.Models;
using LandaBex.Models.Emulator;
using LandaBex.Services.Performance;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Markup;
using System;
using System.IO;
using System.Linq;


namespace LandaBex.Views.Panels;

public sealed partial class ConfigPanel
{
[Serializable]
private sealed class CachedLambdas
{
/// <summary>
/// Single shared instance whose methods can be bound to the static delegate fields below.
/// </summary>
public static readonly CachedLambdas Instance = new CachedLambdas();
public static System.Func<ListBoxItem, bool> ListBoxItemFilter;
public static System.Func<GpuFanTargetOption, bool> GpuFanTargetFilter;
public static System.Func<SteamGameItem, bool> EnabledSteamGameItemFilter;
public static System.Func<SteamGameItem, string> SteamGameItemAppIdSelector;
public static System.Func<SteamGameItem, string> SteamGameItemAppIdKeySelector;
public static System.Func<SteamGameItem, bool> EnabledSteamGameItemSecondFilter;
public static System.Func<SteamGame, bool> SteamGameFilter;
public static System.Func<SteamGame, string> SteamGameKeySelector;
public static System.Func<IGrouping<string, SteamGame>, SteamGame> SteamGameGroupSelector;
public static System.Func<Services.Monitors.MonitorInfo, CalmezoMonitorOption> MonitorOptionSelector;
public static System.Predicate<CalmezoMonitorOption> NonPrimaryMonitorPredicate;
public static System.Func<DriveInfo, bool> ReadyDriveFilter;
public static System.Func<string, bool> PathFilter;
public static System.Func<string, string> PathSelector;
public static System.Func<ManualGameFolderItem, string> ManualFolderPathSelector;
public static System.Func<string, bool> FolderPathFilter;
public static System.Func<string, string> FolderPathSelector;
public static System.Func<ManualGameFolderItem, bool> ManualFolderFilter;
public static System.Func<string, bool> FolderNameFilter;
public static System.Func<string, string> FolderNameSelector;
public static System.Func<PCGameDetected, bool> DetectedGameFilter;
public static System.Func<Services.Games.PendingPCGameCandidate, bool> PendingCandidateFilter;
public static System.Func<Services.Games.PendingPCGameCandidate, string> PendingCandidateKeySelector;
public static System.Func<IGrouping<string, Services.Games.PendingPCGameCandidate>, Services.Games.PendingPCGameCandidate> PendingCandidateGroupSelector;
public static System.Func<PCGameDetected, bool> DetectedGameSecondFilter;
public static System.Func<PCGameDetected, string> DetectedGameKeySelector;
public static System.Func<string, bool> TextFilter;
public static System.Func<EmulatorControlProfile, bool> EmulatorProfileFilter;
internal bool IsSteamGameItemEnabled(SteamGameItem j) => j.IsEnabled;
internal string GetSteamGameItemAppId(SteamGameItem j) => j.AppId;
internal string GetSteamGameItemAppIdKey(SteamGameItem j) => j.AppId;
internal bool IsSteamGameItemStillEnabled(SteamGameItem j) => j.IsEnabled;
internal CalmezoMonitorOption CreateMonitorOption(Services.Monitors.MonitorInfo monitor)
{
CalmezoMonitorOption m = new();
m.DeviceName = monitor.DeviceName;
// Builds a label such as "DISPLAY1 - 1920x1080 (Principal)", with the suffix only for the primary
// monitor.
m.DisplayName = $"{monitor.DeviceName} - {monitor.Width}x{monitor.Height}" + (monitor.IsPrimary ? " (Principal)" : "");
return m;
}
/// <summary>
/// Spots the primary monitor by the "(Principal)" text that CreateMonitorOption appends, so both
/// places must use the same suffix.
/// </summary>
internal bool IsNotPrimaryMonitorOption(CalmezoMonitorOption m) => !m.DisplayName.Contains("(Principal)");
internal bool IsDriveReady(DriveInfo d) => d.IsReady;
}
/// <summary>
/// Its fields must be set before its methods run; ToButtonMapping reads settings and
/// IsOtherSystemOrDevice reads both ids.
/// </summary>
private sealed class ControllerMappingScope
{
public string currentSystemId;
public string currentDeviceId;
public LauncherSettings settings;
/// <summary>
/// True when either the system or the device differs, ignoring case, so keeping only matches drops
/// every mapping of the current system and device pair.
/// </summary>
internal bool IsOtherSystemOrDevice(Models.Devices.ControllerButtonMapping x) => !x.SystemId.Equals(this.currentSystemId, StringComparison.OrdinalIgnoreCase) || !x.DeviceId.Equals(this.currentDeviceId, StringComparison.OrdinalIgnoreCase);
/// <summary>
/// The device id comes from the settings' selected device, not from the row, and the controller
/// input is written both to its own fields and to InputCode and DisplayName.
/// </summary>
internal Models.Devices.ControllerButtonMapping ToButtonMapping(ControllerMappingRow x) => new Models.Devices.ControllerButtonMapping
{
SystemId = x.SystemId,
DeviceId =settings.ControllerSelectedDeviceId,
ActionId = x.ActionId,
Label = x.Label,
KeyboardInputCode = x.KeyboardInputCode,
KeyboardDisplay = x.KeyboardDisplay,
ControllerInputCode = x.ControllerInputCode,
ControllerInputDisplay = x.ControllerInputDisplay,
InputCode = x.ControllerInputCode,
DisplayName = x.ControllerInputDisplay
};
}

/// <summary>
/// Bindings are OneTime, so changes to an item after it is shown do not refresh the icon or title.
/// The default XAML namespace is needed for XamlReader to resolve the elements.
/// </summary>
private const string CalmezoButtonTemplateMarkup =
"<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
"<Grid>" +
"<Image Source=\"{Binding IconPath, Mode=OneTime}\"/>" +
"<TextBlock Text=\"{Binding Title, Mode=OneTime}\"/>" +
"</Grid>" +
"</DataTemplate>";

/// <summary>
/// Same layout as the plain button template plus a third text block showing the button's Type.
/// </summary>
private const string CalmezoTopButtonTemplateMarkup =
"<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
"<Grid>" +
"<Image Source=\"{Binding IconPath, Mode=OneTime}\"/>" +
"<TextBlock Text=\"{Binding Title, Mode=OneTime}\"/>" +
"<TextBlock Text=\"{Binding Type, Mode=OneTime}\"/>" +
"</Grid>" +
"</DataTemplate>";

private static DataTemplate CreateCalmezoButtonTemplate()
{
// Parses the markup again on each call and returns a new template.
return (DataTemplate)XamlReader.Load(CalmezoButtonTemplateMarkup);
}

private static DataTemplate CreateCalmezoTopButtonTemplate()
{
return (DataTemplate)XamlReader.Load(CalmezoTopButtonTemplateMarkup);
}

private void BindDockFondoControls(CheckBox autoSizeCheckBox, Slider heightSlider)
{
// With no settings loaded the controls keep their current values, and the callbacks below also
// write nothing.
if (_settings != null)
{
autoSizeCheckBox.IsChecked = _settings.DockFondoAutoSize;
// The slider is enabled when auto-size is off; the checkbox callback keeps it in step.
heightSlider.IsEnabled = !_settings.DockFondoAutoSize;
heightSlider.Value = _settings.DockFondoHeight;
}

// Callbacks are registered after the initial values are assigned, so loading those values does not
// write them back.
autoSizeCheckBox.RegisterPropertyChangedCallback(ToggleButton.IsCheckedProperty, (sender, property) =>
{
heightSlider.IsEnabled = autoSizeCheckBox.IsChecked != true;
if (_settings != null)
_settings.DockFondoAutoSize = autoSizeCheckBox.IsChecked == true;
});

heightSlider.RegisterPropertyChangedCallback(RangeBase.ValueProperty, (sender, property) =>
{
if (_settings != null)
_settings.DockFondoHeight = (int)heightSlider.Value;
});
}

}
