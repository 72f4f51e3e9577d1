using System.Windows.Forms;

namespace InutilDock.Forms
{
    /// <summary>
    /// Ventana de fondo propia del dock (IconsHelper guarda una referencia en _background).
    /// </summary>
    public class CustomBackground : Form
    {
    }
}
