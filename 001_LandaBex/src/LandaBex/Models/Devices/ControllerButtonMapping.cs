namespace LandaBex.Models.Devices
{
    /// <summary>
    /// Asignación guardada de una acción de emulador a una tecla y a una entrada del mando,
    /// por sistema y por dispositivo (DeviceId vacío = asignación sin dispositivo).
    /// </summary>
    public class ControllerButtonMapping
    {
        public string SystemId { get; set; } = string.Empty;
        public string DeviceId { get; set; } = string.Empty;
        public string ActionId { get; set; } = string.Empty;
        public string Label { get; set; } = string.Empty;
        public string KeyboardInputCode { get; set; } = string.Empty;
        public string KeyboardDisplay { get; set; } = string.Empty;
        public string ControllerInputCode { get; set; } = string.Empty;
        public string ControllerInputDisplay { get; set; } = string.Empty;
        public string InputCode { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
    }
}
