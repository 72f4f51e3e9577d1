/*
 * Describes a screen layout as plain data. A theme holds the panel size, 480 by 320 unless set,
 * and a list of widgets. Image, fixed-text and sensor-driven progress-bar widgets all share the
 * pixel box that the abstract base record defines.
 */
using System.Drawing;

namespace InutilPanel;

public sealed class SmartMonitorThemeDefinition
{
    public int Width { get; init; } = 480;
    public int Height { get; init; } = 320;
    /// <summary>
    /// Get-only, so callers add widgets to the existing list instead of replacing it.
    /// </summary>
    public List<SmartMonitorWidget> Widgets { get; } = [];
}

public abstract record SmartMonitorWidget(int X, int Y, int Width, int Height);

public sealed record SmartMonitorImageWidget(
    int X,
    int Y,
    int Width,
    int Height,
    string ImagePath) : SmartMonitorWidget(X, Y, Width, Height);

/// <summary>
/// Alignment is Left when omitted.
/// </summary>
public sealed record SmartMonitorStaticTextWidget(
    int X,
    int Y,
    int Width,
    int Height,
    string Text,
    string FontFamily,
    float FontSize,
    Color TextColor,
    SmartMonitorHorizontalAlignment Alignment = SmartMonitorHorizontalAlignment.Left) : SmartMonitorWidget(X, Y, Width, Height);

public sealed record SmartMonitorProgressBarWidget(
    int X,
    int Y,
    int Width,
    int Height,
    SmartMonitorSensor Sensor,
    Color ForegroundColor,
    Color BackgroundColor,
    Color FrameColor) : SmartMonitorWidget(X, Y, Width, Height);
