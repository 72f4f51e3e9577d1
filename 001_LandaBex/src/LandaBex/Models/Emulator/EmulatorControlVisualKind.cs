/*
 * Groups emulator controls by the kind of physical control, from face buttons to system keys.
 */
namespace LandaBex.Models.Emulator
{
    public enum EmulatorControlVisualKind
    {
        FaceButton,
        DPad,
        Shoulder,
        Trigger,
        Analog,
        System
    }
}
