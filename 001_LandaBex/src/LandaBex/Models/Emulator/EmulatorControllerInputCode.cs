/*
 * Physical controller inputs. None is zero, so a default-initialized field holds None.
 */
namespace LandaBex.Models.Emulator;

public enum EmulatorControllerInputCode
{
    None = 0,

    DPadUp,
    DPadDown,
    DPadLeft,
    DPadRight,

    FaceBottom,
    FaceRight,
    FaceLeft,
    FaceTop,

    LeftShoulder,
    RightShoulder,
    LeftTrigger,
    RightTrigger,

    Start,
    Select,

    LeftStickButton,
    RightStickButton,

    /// <summary>
    /// Each stick direction is its own value, just like a button.
    /// </summary>
    LeftStickUp,
    LeftStickDown,
    LeftStickLeft,
    LeftStickRight,

    RightStickUp,
    RightStickDown,
    RightStickLeft,
    RightStickRight,
}
