namespace LandaBex.Models.Devices
{
    // Pulsación o suelta de un botón, medio eje o cruceta de un mando (o del teclado).
    public class ControllerInputEvent
    {
        public string DeviceId { get; set; } = string.Empty;
        public string DeviceName { get; set; } = string.Empty;
        public string InputCode { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public bool IsPressed { get; set; }
    }
}
