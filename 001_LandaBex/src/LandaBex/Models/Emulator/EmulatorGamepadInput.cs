/*
 * Defines the gamepad inputs an emulator mapping can bind and the string ids of the emulator
 * actions they map to. EmulatorControllerInputCode lists digital buttons, triggers, stick clicks
 * and each stick direction as separate codes, with None first. EmulatorInputActionIds holds
 * constant strings, so action names are written identically wherever they are stored or compared.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Input;
using System;
using Windows.Gaming.Input;

namespace LandaBex.Models.Emulator
{
    public enum EmulatorControllerInputCode
    {
        /// <summary>
        /// As the first member, None is 0, which is the default of any unset field of this type.
        /// </summary>
        None,

        DPadUp, DPadDown, DPadLeft, DPadRight,
        FaceBottom, FaceRight, FaceLeft, FaceTop,
        LeftShoulder, RightShoulder,
        LeftTrigger, RightTrigger,
        Start, Select,
        LeftStickButton, RightStickButton,

        // Si quieres mapear sticks como botones/ejes digitales
        LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
        /// <summary>
        /// Each stick direction has its own code, so one stick can drive four separate digital
        /// actions.
        /// </summary>
        RightStickUp, RightStickDown, RightStickLeft, RightStickRight
    }

    /// <summary>
    /// Constants rather than an enum, so ids stay plain strings that can be stored and compared
    /// directly; changing a value stops it matching text that holds the old one.
    /// </summary>
    public static class EmulatorInputActionIds
    {
        // GC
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

        // Genéricos
        public const string L2 = "L2";
        public const string R2 = "R2";
        public const string Start = "START";
        public const string Select = "SELECT";
        public const string Coin = "COIN";
        public const string Mode = "MODE";

        // D-pad
        public const string DPadUp = "DPAD_UP";
        public const string DPadDown = "DPAD_DOWN";
        public const string DPadLeft = "DPAD_LEFT";
        public const string DPadRight = "DPAD_RIGHT";

        // Sticks (opcionales)
        public const string LeftStickUp = "LEFT_STICK_UP";
        public const string LeftStickDown = "LEFT_STICK_DOWN";
        public const string LeftStickLeft = "LEFT_STICK_LEFT";
        public const string LeftStickRight = "LEFT_STICK_RIGHT";
        public const string RightStickUp = "RIGHT_STICK_UP";
        public const string RightStickDown = "RIGHT_STICK_DOWN";
        public const string RightStickLeft = "RIGHT_STICK_LEFT";
        public const string RightStickRight = "RIGHT_STICK_RIGHT";
    }

}
