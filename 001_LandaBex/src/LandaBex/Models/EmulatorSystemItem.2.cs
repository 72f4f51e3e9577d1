/*
 * Pairs a system's value with its display label; both default to empty.
 */
namespace LandaBex.Models;

public class EmulatorSystemItem
{
    public string Value { get; set; } = string.Empty;

    public string Label { get; set; } = string.Empty;

}
