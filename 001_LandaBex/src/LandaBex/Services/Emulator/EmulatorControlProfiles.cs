/*
 * Keeps a fixed, case-insensitive catalog of controller layouts, one per emulated system, and
 * turns a system id into one of them. Each layout binds an action to a keyboard key, an emulator
 * key name, an integer input value, a visual kind and the controller inputs it prefers. The
 * private Build methods create every profile once, when the type is first used, and assemble
 * bindings through six factory helpers that differ only in the visual kind they set. Every public
 * lookup goes through GetOrDefault, which trims the id, passes it once through the alias table and
 * falls back to the generic profile when the id is blank or unknown.
 */
using System.Collections.Generic;
using LandaBex.Models.Emulator;

namespace LandaBex.Services.Emulator;

/// <summary>
/// Static and stateless apart from two read-only dictionaries filled during type initialization, so
/// every caller shares the same profile instances. A profile that should be reachable must have an
/// entry in Profiles, not only a Build method.
/// </summary>
public static class EmulatorControlProfiles
{
    /// <summary>
    /// Maps other spellings onto keys of Profiles, ignoring case. Each alias must point straight at
    /// a real Profiles key: NormalizeSystemId looks it up once and does not chain, so an alias that
    /// points at another alias would fall through to the generic profile. For example, "Genesis"
    /// and "MEGADRIVE" both resolve to "segamd".
    /// </summary>
    private static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>(global::System.StringComparer.OrdinalIgnoreCase)
    {
        ["ps1"] = "psx",
        ["mame2003"] = "mame",
        ["megadrive"] = "segamd",
        ["genesis"] = "segamd",
        ["megacd"] = "segacd"
    };

    /// <summary>
    /// The single source of profiles, keyed case-insensitively by system id, with 19 entries
    /// including "generic". Because "generic" must exist, GetOrDefault indexes it directly;
    /// removing or renaming that entry would make every fallback throw KeyNotFoundException. Each
    /// key here matches the SystemId its builder sets, which TryGet depends on to spot the
    /// fallback. Aliases is declared above this field, so static field initialization fills it
    /// first.
    /// </summary>
    private static readonly Dictionary<string, EmulatorControlProfile> Profiles = new Dictionary<string, EmulatorControlProfile>(global::System.StringComparer.OrdinalIgnoreCase)
    {
        ["generic"] = BuildGeneric(),
        ["nes"] = BuildNes(),
        ["snes"] = BuildSnes(),
        ["gb"] = BuildGb(),
        ["gbc"] = BuildGbc(),
        ["gba"] = BuildGba(),
        ["n64"] = BuildN64(),
        ["nds"] = BuildNds(),
        ["psx"] = BuildPsx(),
        ["psp"] = BuildPsp(),
        ["segamd"] = BuildSegaMd(),
        ["segacd"] = BuildSegaCd(),
        ["sega32x"] = BuildSega32X(),
        ["segams"] = BuildSegaMs(),
        ["segagg"] = BuildSegaGg(),
        ["segasaturn"] = BuildSegaSaturn(),
        ["arcade"] = BuildArcade(),
        ["mame"] = BuildMame(),
        ["vb"] = BuildVirtualBoy()
    };

    /// <summary>
    /// Resolves an id to a profile and never returns null, because blank and unknown ids both yield
    /// the generic profile. The result is the instance stored in the dictionary, not a copy, so any
    /// change made to it is seen by all later lookups. For example, " ps1 " is trimmed to "ps1",
    /// the alias table turns it into "psx", and the PlayStation profile comes back.
    /// </summary>
    public static EmulatorControlProfile GetOrDefault(string systemId)
    {
        // Handles null, empty and whitespace-only ids here, before NormalizeSystemId, which calls
        // Trim and would throw on null.
        if (string.IsNullOrWhiteSpace(systemId)) return Profiles["generic"];
        var normalized = NormalizeSystemId(systemId);
        // An id that is not blank but matches neither an alias nor a key, such as "atari", lands
        // on the generic fallback and raises no error.
        return Profiles.TryGetValue(normalized, out var profile) ? profile : Profiles["generic"];
    }

    /// <summary>
    /// Returns every profile, the generic one included, in the order the dictionary enumerates
    /// them.
    /// </summary>
    public static IReadOnlyList<EmulatorControlProfile> GetProfiles()
    {
        // A new list is built on each call, so a caller that changes the list leaves the catalog
        // untouched. The profile objects inside it are still the shared instances.
        return new List<EmulatorControlProfile>(Profiles.Values);
    }

    /// <summary>
    /// Reports whether the id resolved to a system-specific profile. The out value is always
    /// assigned and is never null: on failure it holds the generic profile, so a caller can use it
    /// either way.
    /// </summary>
    public static bool TryGet(string systemId, out EmulatorControlProfile profile)
    {
        profile = GetOrDefault(systemId);
        // Recognises a fallback by comparing SystemId with "generic", ignoring case. An explicit
        // request for "generic" therefore returns false as well, even though that profile is
        // found.
        return !string.Equals(profile.SystemId, "generic", global::System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the bindings of the resolved profile. An unknown or blank id yields the generic
    /// profile's 22 bindings, not an empty list.
    /// </summary>
    public static IReadOnlyList<EmulatorControlBinding> GetBindings(string systemId)
    {
        return GetOrDefault(systemId).Bindings;
    }

    /// <summary>
    /// The caller must have ruled out null already; GetOrDefault does this. Trimming comes before
    /// the alias lookup so that padded aliases such as " genesis" still match, and case is left
    /// alone because both dictionaries ignore it.
    /// </summary>
    private static string NormalizeSystemId(string systemId)
    {
        var normalized = systemId.Trim();
        // An id with no alias is returned trimmed but otherwise unchanged, and the caller's
        // Profiles lookup then decides whether it exists.
        return Aliases.TryGetValue(normalized, out var alias) ? alias : normalized;
    }

    /// <summary>
    /// The fallback layout, and the widest one here: four face buttons, two shoulders, two
    /// triggers, Select, Start, the four D-pad directions and all eight directions of both sticks.
    /// It sets no EmulatorJsControlScheme, so that property keeps whatever default the model gives
    /// it. Across every profile in this class, each emulator key name travels with the same
    /// keyboard key and input value. For example, BUTTON_1 always goes with "z" and 8, and
    /// LEFT_STICK_Y:-1 always goes with "t" and 19. Keeping those triples together avoids two
    /// actions colliding on one key.
    /// </summary>
    private static EmulatorControlProfile BuildGeneric() => new()
    {
        SystemId = "generic",
        DisplayName = "Genérico",
        ImagePath = "ms-appx:///Assets/Emu/generic.png",
        Bindings = new[]
        {
            Face("B", "B", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("A", "A", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Face("Y", "Y", "a", "BUTTON_3", 9, EmulatorControllerInputCode.FaceLeft),
            Face("X", "X", "s", "BUTTON_4", 1, EmulatorControllerInputCode.FaceTop),
            Shoulder("L", "L", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "R", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            Trigger("L2", "L2", "tab", "LEFT_BOTTOM_SHOULDER", 12, EmulatorControllerInputCode.LeftTrigger),
            Trigger("R2", "R2", "r", "RIGHT_BOTTOM_SHOULDER", 13, EmulatorControllerInputCode.RightTrigger),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight),
            Analog("LEFT_STICK_UP", "Stick izq. arriba", "t", "LEFT_STICK_Y:-1", 19, EmulatorControllerInputCode.LeftStickUp),
            Analog("LEFT_STICK_DOWN", "Stick izq. abajo", "g", "LEFT_STICK_Y:+1", 18, EmulatorControllerInputCode.LeftStickDown),
            Analog("LEFT_STICK_LEFT", "Stick izq. izquierda", "f", "LEFT_STICK_X:-1", 17, EmulatorControllerInputCode.LeftStickLeft),
            Analog("LEFT_STICK_RIGHT", "Stick izq. derecha", "h", "LEFT_STICK_X:+1", 16, EmulatorControllerInputCode.LeftStickRight),
            Analog("RIGHT_STICK_UP", "Stick der. arriba", "i", "RIGHT_STICK_Y:-1", 23, EmulatorControllerInputCode.RightStickUp),
            Analog("RIGHT_STICK_DOWN", "Stick der. abajo", "k", "RIGHT_STICK_Y:+1", 22, EmulatorControllerInputCode.RightStickDown),
            Analog("RIGHT_STICK_LEFT", "Stick der. izquierda", "j", "RIGHT_STICK_X:-1", 21, EmulatorControllerInputCode.RightStickLeft),
            Analog("RIGHT_STICK_RIGHT", "Stick der. derecha", "l", "RIGHT_STICK_X:+1", 20, EmulatorControllerInputCode.RightStickRight)
        }
    };

    /// <summary>
    /// Two face buttons plus Select, Start and the D-pad. Here A takes the BUTTON_1/"z"/8 triple
    /// and FaceBottom, whereas the generic and SNES layouts give that triple to B.
    /// </summary>
    private static EmulatorControlProfile BuildNes() => new()
    {
        SystemId = "nes",
        DisplayName = "NES",
        EmulatorJsControlScheme = "nes",
        ImagePath = "ms-appx:///Assets/Emu/nes.png",
        Bindings = new[]
        {
            Face("A", "A", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "B", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Matches the generic face, shoulder, system and D-pad bindings one for one but leaves out the
    /// triggers and both sticks.
    /// </summary>
    private static EmulatorControlProfile BuildSnes() => new()
    {
        SystemId = "snes",
        DisplayName = "Super Nintendo",
        EmulatorJsControlScheme = "snes",
        ImagePath = "ms-appx:///Assets/Emu/snes.png",
        Bindings = new[]
        {
            Face("B", "B", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("A", "A", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Face("Y", "Y", "a", "BUTTON_3", 9, EmulatorControllerInputCode.FaceLeft),
            Face("X", "X", "s", "BUTTON_4", 1, EmulatorControllerInputCode.FaceTop),
            Shoulder("L", "L", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "R", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Built the same way as NES, with only the scheme, display name and image path differing.
    /// </summary>
    private static EmulatorControlProfile BuildGb() => new()
    {
        SystemId = "gb",
        DisplayName = "Game Boy",
        EmulatorJsControlScheme = "gb",
        ImagePath = "ms-appx:///Assets/Emu/gb.png",
        Bindings = new[]
        {
            Face("A", "A", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "B", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Borrows the bindings from a fresh call to BuildGb. That call builds a separate array, so the
    /// "gb" and "gbc" entries do not share one array instance. The emulator scheme stays "gb"
    /// rather than a value of its own.
    /// </summary>
    private static EmulatorControlProfile BuildGbc() => new()
    {
        SystemId = "gbc",
        DisplayName = "Game Boy Color",
        EmulatorJsControlScheme = "gb",
        ImagePath = "ms-appx:///Assets/Emu/gbc.png",
        Bindings = BuildGb().Bindings
    };

    /// <summary>
    /// Adds the L and R shoulders to the Game Boy set and has no X, Y, triggers or sticks.
    /// </summary>
    private static EmulatorControlProfile BuildGba() => new()
    {
        SystemId = "gba",
        DisplayName = "Game Boy Advance",
        EmulatorJsControlScheme = "gba",
        ImagePath = "ms-appx:///Assets/Emu/gba.png",
        Bindings = new[]
        {
            Face("A", "A", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "B", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Shoulder("L", "L", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "R", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Swaps the face triples compared with NES: A uses BUTTON_2/"x"/0 and B uses BUTTON_1/"z"/8,
    /// while A still prefers FaceBottom and B prefers FaceRight. Z sits in the left trigger slot
    /// and there is no Select. The D-pad labels say "DPad" to tell them apart from the stick.
    /// </summary>
    private static EmulatorControlProfile BuildN64() => new()
    {
        SystemId = "n64",
        DisplayName = "Nintendo 64",
        EmulatorJsControlScheme = "n64",
        ImagePath = "ms-appx:///Assets/Emu/n64.png",
        Bindings = new[]
        {
            Face("A", "A", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceBottom),
            Face("B", "B", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceRight),
            Shoulder("L", "L", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "R", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            Trigger("Z", "Z", "tab", "LEFT_BOTTOM_SHOULDER", 12, EmulatorControllerInputCode.LeftTrigger),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "DPad arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "DPad abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "DPad izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "DPad derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight),
            Analog("LEFT_STICK_UP", "Stick arriba", "t", "LEFT_STICK_Y:-1", 19, EmulatorControllerInputCode.LeftStickUp),
            Analog("LEFT_STICK_DOWN", "Stick abajo", "g", "LEFT_STICK_Y:+1", 18, EmulatorControllerInputCode.LeftStickDown),
            Analog("LEFT_STICK_LEFT", "Stick izquierda", "f", "LEFT_STICK_X:-1", 17, EmulatorControllerInputCode.LeftStickLeft),
            Analog("LEFT_STICK_RIGHT", "Stick derecha", "h", "LEFT_STICK_X:+1", 16, EmulatorControllerInputCode.LeftStickRight),
            Analog("C_UP", "C arriba", "i", "RIGHT_STICK_Y:-1", 23, EmulatorControllerInputCode.RightStickUp, EmulatorControllerInputCode.FaceTop),
            Analog("C_DOWN", "C abajo", "k", "RIGHT_STICK_Y:+1", 22, EmulatorControllerInputCode.RightStickDown),
            Analog("C_LEFT", "C izquierda", "j", "RIGHT_STICK_X:-1", 21, EmulatorControllerInputCode.RightStickLeft, EmulatorControllerInputCode.FaceLeft),
            Analog("C_RIGHT", "C derecha", "l", "RIGHT_STICK_X:+1", 20, EmulatorControllerInputCode.RightStickRight, EmulatorControllerInputCode.FaceRight)
        }
    };

    /// <summary>
    /// Uses the same bindings as SNES, but X comes before Y in the array. Callers that read
    /// Bindings in order will show them in this order.
    /// </summary>
    private static EmulatorControlProfile BuildNds() => new()
    {
        SystemId = "nds",
        DisplayName = "Nintendo DS",
        EmulatorJsControlScheme = "nds",
        ImagePath = "ms-appx:///Assets/Emu/nds.png",
        Bindings = new[]
        {
            Face("A", "A", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "B", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Face("X", "X", "s", "BUTTON_4", 1, EmulatorControllerInputCode.FaceTop),
            Face("Y", "Y", "a", "BUTTON_3", 9, EmulatorControllerInputCode.FaceLeft),
            Shoulder("L", "L", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "R", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Keeps the generic action ids A, B, Y and X but labels them Cross, Circle, Square and
    /// Triangle. ActionId therefore stays the same across profiles while Label is what changes for
    /// display. The shoulders are labelled L1 and R1, and there are no sticks. No
    /// EmulatorJsControlScheme is set.
    /// </summary>
    private static EmulatorControlProfile BuildPsx() => new()
    {
        SystemId = "psx",
        DisplayName = "PlayStation",
        ImagePath = "ms-appx:///Assets/Emu/psx.png",
        Bindings = new[]
        {
            Face("A", "Cross", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "Circle", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Face("Y", "Square", "a", "BUTTON_3", 9, EmulatorControllerInputCode.FaceLeft),
            Face("X", "Triangle", "s", "BUTTON_4", 1, EmulatorControllerInputCode.FaceTop),
            Shoulder("L", "L1", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "R1", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            Trigger("L2", "L2", "tab", "LEFT_BOTTOM_SHOULDER", 12, EmulatorControllerInputCode.LeftTrigger),
            Trigger("R2", "R2", "r", "RIGHT_BOTTOM_SHOULDER", 13, EmulatorControllerInputCode.RightTrigger),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Carries the four face buttons, shoulders, Select, Start, the D-pad and only the left stick,
    /// with no triggers. Like PSX, it sets no EmulatorJsControlScheme.
    /// </summary>
    private static EmulatorControlProfile BuildPsp() => new()
    {
        SystemId = "psp",
        DisplayName = "PSP",
        ImagePath = "ms-appx:///Assets/Emu/psp.png",
        Bindings = new[]
        {
            Face("A", "Cross", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "Circle", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Face("Y", "Square", "a", "BUTTON_3", 9, EmulatorControllerInputCode.FaceLeft),
            Face("X", "Triangle", "s", "BUTTON_4", 1, EmulatorControllerInputCode.FaceTop),
            Shoulder("L", "L", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "R", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight),
            Analog("LEFT_STICK_UP", "Stick arriba", "t", "LEFT_STICK_Y:-1", 19, EmulatorControllerInputCode.LeftStickUp),
            Analog("LEFT_STICK_DOWN", "Stick abajo", "g", "LEFT_STICK_Y:+1", 18, EmulatorControllerInputCode.LeftStickDown),
            Analog("LEFT_STICK_LEFT", "Stick izquierda", "f", "LEFT_STICK_X:-1", 17, EmulatorControllerInputCode.LeftStickLeft),
            Analog("LEFT_STICK_RIGHT", "Stick derecha", "h", "LEFT_STICK_X:+1", 16, EmulatorControllerInputCode.LeftStickRight)
        }
    };

    /// <summary>
    /// Places the six Sega buttons on the generic slots. C uses the BUTTON_3 slot under the action
    /// id "C_RIGHT", and Y and Z take the shoulder slots. Mode takes the Select slot. The scheme
    /// string is mixed case ("segaMD"), unlike the lower-case dictionary keys.
    /// </summary>
    private static EmulatorControlProfile BuildSegaMd() => new()
    {
        SystemId = "segamd",
        DisplayName = "Sega Mega Drive",
        EmulatorJsControlScheme = "segaMD",
        ImagePath = "ms-appx:///Assets/Emu/segamd.png",
        Bindings = new[]
        {
            Face("A", "A", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "B", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Face("C_RIGHT", "C", "a", "BUTTON_3", 9, EmulatorControllerInputCode.FaceLeft),
            Face("X", "X", "s", "BUTTON_4", 1, EmulatorControllerInputCode.FaceTop),
            Shoulder("Y", "Y", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("Z", "Z", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            System("MODE", "Mode", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Takes its bindings from a fresh BuildSegaMd call, so it has the same six-button layout in
    /// its own array, with its own scheme "segaCD".
    /// </summary>
    private static EmulatorControlProfile BuildSegaCd() => new()
    {
        SystemId = "segacd",
        DisplayName = "Sega CD",
        EmulatorJsControlScheme = "segaCD",
        ImagePath = "ms-appx:///Assets/Emu/segacd.png",
        Bindings = BuildSegaMd().Bindings
    };

    /// <summary>
    /// Gets the Mega Drive layout from another fresh BuildSegaMd call and changes only the scheme,
    /// display name and image path.
    /// </summary>
    private static EmulatorControlProfile BuildSega32X() => new()
    {
        SystemId = "sega32x",
        DisplayName = "Sega 32X",
        EmulatorJsControlScheme = "sega32x",
        ImagePath = "ms-appx:///Assets/Emu/sega32x.png",
        Bindings = BuildSegaMd().Bindings
    };

    /// <summary>
    /// Two buttons labelled "1" and "2" on the BUTTON_1 and BUTTON_2 slots, plus the D-pad. Start
    /// is labelled Pause and there is no Select binding at all.
    /// </summary>
    private static EmulatorControlProfile BuildSegaMs() => new()
    {
        SystemId = "segams",
        DisplayName = "Sega Master System",
        EmulatorJsControlScheme = "segaMS",
        ImagePath = "ms-appx:///Assets/Emu/segams.png",
        Bindings = new[]
        {
            Face("A", "1", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "2", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            System("START", "Pause", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Reuses the Master System layout through a fresh BuildSegaMs call, so it also has no Select
    /// and shows Start as "Pause".
    /// </summary>
    private static EmulatorControlProfile BuildSegaGg() => new()
    {
        SystemId = "segagg",
        DisplayName = "Sega Game Gear",
        EmulatorJsControlScheme = "segaGG",
        ImagePath = "ms-appx:///Assets/Emu/segagg.png",
        Bindings = BuildSegaMs().Bindings
    };

    /// <summary>
    /// Mega Drive layout plus L and R in the trigger slots (LEFT/RIGHT_BOTTOM_SHOULDER, "tab"/"r",
    /// 12/13), with no Mode or Select binding.
    /// </summary>
    private static EmulatorControlProfile BuildSegaSaturn() => new()
    {
        SystemId = "segasaturn",
        DisplayName = "Sega Saturn",
        EmulatorJsControlScheme = "segaSaturn",
        ImagePath = "ms-appx:///Assets/Emu/segasaturn.png",
        Bindings = new[]
        {
            Face("A", "A", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "B", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Face("C_RIGHT", "C", "a", "BUTTON_3", 9, EmulatorControllerInputCode.FaceLeft),
            Face("X", "X", "s", "BUTTON_4", 1, EmulatorControllerInputCode.FaceTop),
            Shoulder("Y", "Y", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("Z", "Z", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            Trigger("L", "L", "tab", "LEFT_BOTTOM_SHOULDER", 12, EmulatorControllerInputCode.LeftTrigger),
            Trigger("R", "R", "r", "RIGHT_BOTTOM_SHOULDER", 13, EmulatorControllerInputCode.RightTrigger),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Six numbered buttons on the four face slots and two shoulder slots. Coin takes the Select
    /// slot, under action id "COIN".
    /// </summary>
    private static EmulatorControlProfile BuildArcade() => new()
    {
        SystemId = "arcade",
        DisplayName = "Arcade",
        EmulatorJsControlScheme = "arcade",
        ImagePath = "ms-appx:///Assets/Emu/arcade.png",
        Bindings = new[]
        {
            Face("A", "Botón 1", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "Botón 2", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Face("Y", "Botón 3", "a", "BUTTON_3", 9, EmulatorControllerInputCode.FaceLeft),
            Face("X", "Botón 4", "s", "BUTTON_4", 1, EmulatorControllerInputCode.FaceTop),
            Shoulder("L", "Botón 5", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "Botón 6", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            System("COIN", "Coin", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Uses the arcade layout through a fresh BuildArcade call. The "mame2003" alias resolves here.
    /// </summary>
    private static EmulatorControlProfile BuildMame() => new()
    {
        SystemId = "mame",
        DisplayName = "MAME",
        EmulatorJsControlScheme = "mame",
        ImagePath = "ms-appx:///Assets/Emu/mame.png",
        Bindings = BuildArcade().Bindings
    };

    /// <summary>
    /// Has the same buttons as GBA: A, B, L, R, Select, Start and the D-pad.
    /// </summary>
    private static EmulatorControlProfile BuildVirtualBoy() => new()
    {
        SystemId = "vb",
        DisplayName = "Virtual Boy",
        EmulatorJsControlScheme = "vb",
        ImagePath = "ms-appx:///Assets/Emu/vb.png",
        Bindings = new[]
        {
            Face("A", "A", "z", "BUTTON_1", 8, EmulatorControllerInputCode.FaceBottom),
            Face("B", "B", "x", "BUTTON_2", 0, EmulatorControllerInputCode.FaceRight),
            Shoulder("L", "L", "q", "LEFT_TOP_SHOULDER", 10, EmulatorControllerInputCode.LeftShoulder),
            Shoulder("R", "R", "e", "RIGHT_TOP_SHOULDER", 11, EmulatorControllerInputCode.RightShoulder),
            System("SELECT", "Select", "v", "SELECT", 2, EmulatorControllerInputCode.Select),
            System("START", "Start", "enter", "START", 3, EmulatorControllerInputCode.Start),
            Dpad("DPAD_UP", "Arriba", "up arrow", "DPAD_UP", 4, EmulatorControllerInputCode.DPadUp),
            Dpad("DPAD_DOWN", "Abajo", "down arrow", "DPAD_DOWN", 5, EmulatorControllerInputCode.DPadDown),
            Dpad("DPAD_LEFT", "Izquierda", "left arrow", "DPAD_LEFT", 6, EmulatorControllerInputCode.DPadLeft),
            Dpad("DPAD_RIGHT", "Derecha", "right arrow", "DPAD_RIGHT", 7, EmulatorControllerInputCode.DPadRight)
        }
    };

    /// <summary>
    /// Builds a binding drawn as a face button. This helper and the five below differ only in the
    /// VisualKind they set, so the factory chosen in a profile decides how a binding is drawn. The
    /// params array is stored as passed. When no preferred inputs are given, C# supplies an empty
    /// array, not null. Every call in this class passes at least one.
    /// </summary>
    private static EmulatorControlBinding Face(string actionId, string label, string keyboardKey, string emulatorJsKey, int inputValue, params EmulatorControllerInputCode[] preferredInputs) => new()
    {
        ActionId = actionId,
        Label = label,
        KeyboardKey = keyboardKey,
        EmulatorJsKey = emulatorJsKey,
        EmulatorJsInputValue = inputValue,
        VisualKind = EmulatorControlVisualKind.FaceButton,
        PreferredControllerInputs = preferredInputs
    };

    /// <summary>
    /// Builds a binding with VisualKind DPad. Every profile uses it for the four D-pad directions,
    /// with input values 4 to 7.
    /// </summary>
    private static EmulatorControlBinding Dpad(string actionId, string label, string keyboardKey, string emulatorJsKey, int inputValue, params EmulatorControllerInputCode[] preferredInputs) => new()
    {
        ActionId = actionId,
        Label = label,
        KeyboardKey = keyboardKey,
        EmulatorJsKey = emulatorJsKey,
        EmulatorJsInputValue = inputValue,
        VisualKind = EmulatorControlVisualKind.DPad,
        PreferredControllerInputs = preferredInputs
    };

    /// <summary>
    /// Builds a binding with VisualKind Shoulder. Sega profiles place their Y and Z buttons here,
    /// and arcade profiles place buttons 5 and 6.
    /// </summary>
    private static EmulatorControlBinding Shoulder(string actionId, string label, string keyboardKey, string emulatorJsKey, int inputValue, params EmulatorControllerInputCode[] preferredInputs) => new()
    {
        ActionId = actionId,
        Label = label,
        KeyboardKey = keyboardKey,
        EmulatorJsKey = emulatorJsKey,
        EmulatorJsInputValue = inputValue,
        VisualKind = EmulatorControlVisualKind.Shoulder,
        PreferredControllerInputs = preferredInputs
    };

    /// <summary>
    /// Builds a binding with VisualKind Trigger, used for the LEFT/RIGHT_BOTTOM_SHOULDER slots. N64
    /// uses it for Z and Saturn for L and R.
    /// </summary>
    private static EmulatorControlBinding Trigger(string actionId, string label, string keyboardKey, string emulatorJsKey, int inputValue, params EmulatorControllerInputCode[] preferredInputs) => new()
    {
        ActionId = actionId,
        Label = label,
        KeyboardKey = keyboardKey,
        EmulatorJsKey = emulatorJsKey,
        EmulatorJsInputValue = inputValue,
        VisualKind = EmulatorControlVisualKind.Trigger,
        PreferredControllerInputs = preferredInputs
    };

    /// <summary>
    /// Builds a binding with VisualKind Analog. Each stick direction is a separate binding whose
    /// key name carries an axis and a sign, such as "LEFT_STICK_X:-1" for left.
    /// </summary>
    private static EmulatorControlBinding Analog(string actionId, string label, string keyboardKey, string emulatorJsKey, int inputValue, params EmulatorControllerInputCode[] preferredInputs) => new()
    {
        ActionId = actionId,
        Label = label,
        KeyboardKey = keyboardKey,
        EmulatorJsKey = emulatorJsKey,
        EmulatorJsInputValue = inputValue,
        VisualKind = EmulatorControlVisualKind.Analog,
        PreferredControllerInputs = preferredInputs
    };

    /// <summary>
    /// Builds a binding with VisualKind System, used for the SELECT and START slots whatever their
    /// label (Mode, Coin, Pause). Inside this class, the name System refers to this method, which
    /// is why the dictionary fields above write the namespace as global::System.
    /// </summary>
    private static EmulatorControlBinding System(string actionId, string label, string keyboardKey, string emulatorJsKey, int inputValue, params EmulatorControllerInputCode[] preferredInputs) => new()
    {
        ActionId = actionId,
        Label = label,
        KeyboardKey = keyboardKey,
        EmulatorJsKey = emulatorJsKey,
        EmulatorJsInputValue = inputValue,
        VisualKind = EmulatorControlVisualKind.System,
        PreferredControllerInputs = preferredInputs
    };
}
