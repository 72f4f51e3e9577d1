using System.Drawing;
using System.Windows.Forms;

namespace InutilDock
{
    /// <summary>
    /// Ventana del dock en una pantalla: sin bordes, siempre encima y con el DockController de esa pantalla.
    /// </summary>
    public class BarraIconos : Form
    {
        private readonly DockController _controller;

        public BarraIconos(Screen screen)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            BackColor = Color.Black;
            TransparencyKey = Color.Black;
            Location = screen.Bounds.Location;

            _controller = new DockController(this, screen, DockManager.GetConfigActual());
            _controller.Inicializar();

            MouseMove += (s, e) => _controller.MouseSobreFormulario();
        }
    }
}
