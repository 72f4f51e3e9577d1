/*
 * Describes one emulator action: its label, the key shown for it, EmulatorJS mappings and the
 * controller inputs it prefers, all fixed after initialization.
 */
using System.Collections.Generic;

namespace LandaBex.Models.Emulator;

public sealed class EmulatorControlBinding
{
    public string ActionId { get; init; } = string.Empty;

    public string Label { get; init; } = string.Empty;

    /// <summary>Solo para visualización: gamepad / tecla física “tipo”.</summary>
    public string KeyboardKey { get; init; } = string.Empty;

    /// <summary>
    /// A blank key shows as "-", otherwise it is upper-cased, so "x" shows "X".
    /// </summary>
    public string KeyboardDisplay =>
        string.IsNullOrWhiteSpace(KeyboardKey) ? "-" : KeyboardKey.ToUpperInvariant();

    public string EmulatorJsKey { get; init; } = string.Empty;

    public IReadOnlyList<EmulatorControllerInputCode> PreferredControllerInputs { get; init; } = System.Array.Empty<EmulatorControllerInputCode>();

    public int? EmulatorJsInputValue { get; init; }

    public EmulatorControlVisualKind VisualKind { get; init; }

    public string? Notes { get; init; }
}
