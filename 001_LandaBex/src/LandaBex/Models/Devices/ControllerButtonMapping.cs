namespace LandaBex.Models.Devices
{
    // Asignación guardada en los ajustes: acción del emulador de un sistema -> tecla y entrada del mando.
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
