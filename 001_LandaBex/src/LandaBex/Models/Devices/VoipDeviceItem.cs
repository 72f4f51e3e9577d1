/*
 * Pairs a device identifier with its display name, both optional.
 */
namespace LandaBex.Models.Devices
{
    public class VoipDeviceItem
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
    }
}
