/*
 * Groups a system's control bindings and looks one up either by action id or by a controller input
 * code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LandaBex.Models.Emulator;

public sealed class EmulatorControlProfile
{
    public string SystemId { get; init; } = string.Empty;

    public string DisplayName { get; init; } = string.Empty;

    /// <summary>Ruta técnica de la imagen (fuente).</summary>
    public string ImagePath { get; init; } = string.Empty;

    public IReadOnlyList<EmulatorControlBinding> Bindings { get; init; } =
        Array.Empty<EmulatorControlBinding>();

    public string? EmulatorJsControlScheme { get; init; }

    public EmulatorControlBinding? FindByActionId(string actionId)
    {
        // Blank ids return null at once; otherwise the comparison ignores case and the first match
        // in Bindings order wins.
        if (string.IsNullOrWhiteSpace(actionId))
            return null;

        return Bindings.FirstOrDefault(x =>
            x.ActionId.Equals(actionId, StringComparison.OrdinalIgnoreCase));
    }

    public EmulatorControlBinding? FindByControllerInput(EmulatorControllerInputCode inputCode)
    {
        // Returns the first binding whose preferred inputs include the code; bindings left with
        // the empty default never match.
        return Bindings.FirstOrDefault(x => x.PreferredControllerInputs.Contains(inputCode));
    }
}
