using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace InutilDock
{
    /// <summary>
    /// Fondo de la barra: color base, tamaño, difuminado (blur/acrylic) y esquinas redondeadas de Windows.
    /// </summary>
    public static class FormBackgroundHelper
    {
        public enum EstiloDeFondo
        {
            Blur,
            BlurRounded,
            Acrylic,
            AcrylicRounded
        }

        /// <summary>
        /// Color del fondo; null usa el gris semitransparente por defecto.
        /// </summary>
        public static Color? BaseColorOverride { get; set; }

        private const int ACCENT_ENABLE_BLURBEHIND = 3;
        private const int ACCENT_ENABLE_ACRYLICBLURBEHIND = 4;
        private const int WCA_ACCENT_POLICY = 19;
        private const int DWMWA_WINDOW_CORNER_PREFERENCE = 33;
        private const int DWMWCP_DONOTROUND = 1;
        private const int DWMWCP_ROUND = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct AccentPolicy
        {
            public int AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WindowCompositionAttributeData
        {
            public int Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

        /// <summary>
        /// Pone color y tamaño a la barra y le aplica el estilo de Windows.
        /// Las llamadas a Windows lanzan donde no existen (el llamador las captura).
        /// </summary>
        public static void EstablecerFondo(Form form, int ancho, int alto, EstiloDeFondo estilo)
        {
            Color color = BaseColorOverride ?? Color.FromArgb(120, 20, 20, 20);

            form.BackColor = Color.FromArgb(color.R, color.G, color.B);
            EstablecerTamaño(form, ancho, alto);

            bool acrylic = estilo == EstiloDeFondo.Acrylic || estilo == EstiloDeFondo.AcrylicRounded;
            bool redondeado = estilo == EstiloDeFondo.BlurRounded || estilo == EstiloDeFondo.AcrylicRounded;

            var accent = new AccentPolicy
            {
                AccentState = acrylic ? ACCENT_ENABLE_ACRYLICBLURBEHIND : ACCENT_ENABLE_BLURBEHIND,
                GradientColor = (color.A << 24) | (color.B << 16) | (color.G << 8) | color.R
            };

            int tamañoAccent = Marshal.SizeOf(accent);
            IntPtr puntero = Marshal.AllocHGlobal(tamañoAccent);
            try
            {
                Marshal.StructureToPtr(accent, puntero, false);
                var data = new WindowCompositionAttributeData
                {
                    Attribute = WCA_ACCENT_POLICY,
                    Data = puntero,
                    SizeOfData = tamañoAccent
                };
                SetWindowCompositionAttribute(form.Handle, ref data);
            }
            finally
            {
                Marshal.FreeHGlobal(puntero);
            }

            int esquinas = redondeado ? DWMWCP_ROUND : DWMWCP_DONOTROUND;
            DwmSetWindowAttribute(form.Handle, DWMWA_WINDOW_CORNER_PREFERENCE, ref esquinas, sizeof(int));
        }

        public static void EstablecerTamaño(Form form, int ancho, int alto)
        {
            form.Size = new Size(ancho, alto);
        }

        /// <summary>
        /// Ajusta la barra al tamaño que piden los iconos, solo si cambió.
        /// </summary>
        public static void ActualizarTamañoDesdeContenido(Form form, int ancho, int alto)
        {
            if (form.Width != ancho || form.Height != alto)
                EstablecerTamaño(form, ancho, alto);
        }
    }
}
