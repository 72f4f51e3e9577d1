namespace LandaBex.Models.Calmezo
{
    /// <summary>
    /// Hijo guardado de un botón superior de Calmezo.
    /// </summary>
    public class CalmezoChildButtonSetting
    {
        public string Id { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string IconPath { get; set; } = string.Empty;
        public string TargetPath { get; set; } = string.Empty;
        public string Action { get; set; } = string.Empty;
    }
}
