/*
 * Describes voice chat settings as a tree: audio volumes, device labels, sound effects and
 * per-participant overrides. Every part is created with defaults, so a fresh config is complete.
 * Small DTOs for media devices and room participant lists sit alongside it.
 */
namespace LandaBex.Models.Voip

{
    public class VoipConfig
    {
        public AudioSettings Audio { get; set; } = new();
        public DeviceSettings Devices { get; set; } = new();
        public SoundSettings Sounds { get; set; } = new();

        /// <summary>
        /// Per-identity overrides. When a list is deserialized, its entries replace this empty
        /// default.
        /// </summary>
        public List<ParticipantSettings> Participants { get; set; } = new();
    }

    public class AudioSettings
    {
        /// <summary>
        /// The 1.0 and 0.6 defaults imply a 0–1 scale, but no range is enforced here.
        /// </summary>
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
        /// <summary>
        /// The members are lowercase, so with default System.Text.Json options they only match
        /// lowercase keys.
        /// </summary>
        public string deviceId { get; set; }
        public string label { get; set; }
        public string kind { get; set; }
    }

    public class SoundSettings
    {
        public SoundItem Join { get; set; } = new SoundItem("join.mp3", 0.6);
        public SoundItem Leave { get; set; } = new SoundItem("leave.mp3", 0.6);
        public SoundItem Nudge { get; set; } = new SoundItem("nudge.mp3", 0.8);
    }

    public class SoundItem
    {
        public string File { get; set; }
        public double Volume { get; set; }

        /// <summary>
        /// When a type has several public constructors, System.Text.Json uses the parameterless
        /// one, then fills File and Volume through the setters.
        /// </summary>
        public SoundItem() { }

        public SoundItem(string file, double volume)
        {
            File = file;
            Volume = volume;
        }
    }

    public class ParticipantSettings
    {
        public string Identity { get; set; } = "";
        public double MicVolume { get; set; } = 1.0;
        public double ScreenVolume { get; set; } = 1.0;
        /// <summary>
        /// Defaults are full volume and unmuted, so a participant with no entry behaves like this.
        /// </summary>
        public bool Muted { get; set; } = false;
    }

    public class RoomDto
    {
        public string Room { get; set; } = string.Empty;
        public List<ParticipantDto> Participants { get; set; } = new();
    }

    public class ParticipantDto
    {
        public string Identity { get; set; } = string.Empty;
    }
}
