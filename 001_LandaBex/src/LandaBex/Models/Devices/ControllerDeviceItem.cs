namespace LandaBex.Models.Devices
{
    // Mando detectado por GameControllerService; Summary es el texto del combo de ajustes.
    public class ControllerDeviceItem
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int ButtonCount { get; set; }
        public int AxisCount { get; set; }
        public int SwitchCount { get; set; }

        public string Summary => $"{Name} ({ButtonCount} botones, {AxisCount} ejes, {SwitchCount} crucetas)";
    }
}
