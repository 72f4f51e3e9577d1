/*
 * Visual categories for drawing emulator controls, from face buttons to sticks.
 */
namespace LandaBex.Models.Emulator;

public enum EmulatorControlVisualKind
{
    FaceButton,
    DPad,
    Shoulder,
    Trigger,
    Analog,
    System
}
