/*
 * Groups voice settings into audio volumes, chosen device labels, sound effects and
 * per-participant volume and mute settings, each section starting from defaults so a fresh config
 * is usable.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace LandaBex.Models.Voip;

public class VoipConfig
{
    public AudioSettings Audio { get; set; } = new();
    public DeviceSettings Devices { get; set; } = new();
    public SoundSettings Sounds { get; set; } = new();
    public List<ParticipantSettings> Participants { get; set; } = new();
}

public class AudioSettings
{
    public double MasterVolume { get; set; } = 1.0;
    public double EffectsVolume { get; set; } = 0.6;
}

public class DeviceSettings
{
    public string InputDeviceLabel { get; set; } = "";
    public string OutputDeviceLabel { get; set; } = "";
    public string WebcamDeviceLabel { get; set; } = "";
}

public class MediaDeviceDto
{
    public string? deviceId { get; set; }
    public string? label { get; set; }
    public string? kind { get; set; }
}


public class SoundSettings
{
    /// <summary>
    /// Join and leave sounds default to 0.6 volume, the nudge to 0.8.
    /// </summary>
    public SoundItem Join { get; set; } = new("join.mp3", 0.6);
    public SoundItem Leave { get; set; } = new("leave.mp3", 0.6);
    public SoundItem Nudge { get; set; } = new("nudge.mp3", 0.8);
}

public class SoundItem
{
    public string File { get; set; } = null!;
    public double Volume { get; set; }

    /// <summary>
    /// The parameterless constructor lets a serializer create an item and fill File and Volume
    /// afterwards; File stays null until then.
    /// </summary>
    public SoundItem() { }
    public SoundItem(string file, double volume)
    {
        File = file;
        Volume = volume;
    }
}

/// <summary>
/// Each participant entry starts at full mic and screen volume and unmuted.
/// </summary>
public class ParticipantSettings
{
    public string Identity { get; set; } = "";
    public double MicVolume { get; set; } = 1.0;
    public double ScreenVolume { get; set; } = 1.0;
    public bool Muted { get; set; } = false;
}
