namespace InutilDock.Models
{
    /// <summary>
    /// Entrada de DockPlataformas.json tal como se escribe; sus nombres son las claves del json que lee Plataforma.
    /// </summary>
    public class PlataformaDockDTO
    {
        public string nombre { get; set; } = string.Empty;
        public string iconPath { get; set; } = string.Empty;
        public bool esValida { get; set; } = true;
        public string json { get; set; } = string.Empty;
    }
}
