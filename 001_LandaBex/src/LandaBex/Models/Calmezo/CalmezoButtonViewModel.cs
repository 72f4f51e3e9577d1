namespace LandaBex.Models.Calmezo
{
    /// <summary>
    /// Botón hijo del panel Calmezo tal como se muestra y se ejecuta (Action: "steam", "epic", "sound" o "file").
    /// </summary>
    public class CalmezoButtonViewModel
    {
        public string Id { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
        public string IconPath { get; set; } = string.Empty;
        public string TargetPath { get; set; } = string.Empty;
        public string Action { get; set; } = string.Empty;
    }
}
