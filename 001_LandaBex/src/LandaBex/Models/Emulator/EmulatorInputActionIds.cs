/*
 * Shared string identifiers for emulator input actions, so every caller uses one spelling. Values
 * are upper case, and multiword ones use underscores, for example CUp is "C_UP" and LeftStickRight
 * is "LEFT_STICK_RIGHT".
 */
namespace LandaBex.Models.Emulator;

public static class EmulatorInputActionIds
{
    /// <summary>
    /// These are const, so their values are compiled into the assemblies that use them. Changing
    /// one means rebuilding every assembly that refers to it.
    /// </summary>
    public const string A = "A";
    public const string B = "B";
    public const string X = "X";
    public const string Y = "Y";

    public const string CUp = "C_UP";
    public const string CDown = "C_DOWN";
    public const string CLeft = "C_LEFT";
    public const string CRight = "C_RIGHT";

    public const string L = "L";
    public const string R = "R";
    public const string Z = "Z";

    public const string L2 = "L2";
    public const string R2 = "R2";

    public const string Start = "START";
    public const string Select = "SELECT";
    public const string Coin = "COIN";
    public const string Mode = "MODE";

    public const string DPadUp = "DPAD_UP";
    public const string DPadDown = "DPAD_DOWN";
    public const string DPadLeft = "DPAD_LEFT";
    public const string DPadRight = "DPAD_RIGHT";

    public const string LeftStickUp = "LEFT_STICK_UP";
    public const string LeftStickDown = "LEFT_STICK_DOWN";
    public const string LeftStickLeft = "LEFT_STICK_LEFT";
    public const string LeftStickRight = "LEFT_STICK_RIGHT";

    public const string RightStickUp = "RIGHT_STICK_UP";
    public const string RightStickDown = "RIGHT_STICK_DOWN";
    public const string RightStickLeft = "RIGHT_STICK_LEFT";
    public const string RightStickRight = "RIGHT_STICK_RIGHT";
}
