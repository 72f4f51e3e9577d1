/*
 * Holds the settings for the docks' behaviour, icon sizing, background, screen choice and spacing,
 * each with a default used when a value is not supplied.
 */
using System.Collections.Generic;

namespace InutilDock.Models
{
    public class DockConfig
    {
        public bool BarraActiva { get; set; } = true;
        public bool BarraAutoHide { get; set; } = true;
        public int BarraAutoHideSegundos { get; set; } = 3;

        public int IconWidth { get; set; } = 64;
        public int IconHeight { get; set; } = 64;
        public int IconSpacing { get; set; } = 14;
        public int IconCornerRadius { get; set; } = 8;
        public int IconPadding { get; set; } = 4;
        /// <summary>
        /// Hex colour strings; BackgroundHex is parsed by ColorTranslator.FromHtml in
        /// DockController, and a value it cannot parse leaves the default colour.
        /// </summary>
        public string IconBackgroundHex { get; set; } = "#0066CC";

        public string BackgroundHex { get; set; } = "#202020";
        public bool BackgroundTransparent { get; set; } = false;

        /// <summary>
        /// When true, PantallasActivas is ignored; when false, its entries are read as indices into
        /// Screen.AllScreens.
        /// </summary>
        public bool DockEnTodasPantallas { get; set; } = true;
        public List<int> PantallasActivas { get; set; } = new();

        public int MarginX { get; set; } = 12;
        public int MarginY { get; set; } = 12;
        public int PaddingTop { get; set; } = 10;
        public int PaddingBottom { get; set; } = 10;
        
        public int BarraHeight { get; set; } = 80;

        public bool UseAcrylic { get; set; } = true;
        public bool RoundedCorners { get; set; } = true;

        /// <summary>
        /// When true, the dock height is PaddingTop + IconHeight + PaddingBottom (84 with defaults)
        /// and FondoHeight is not used.
        /// </summary>
        public bool FondoAutoSize { get; set; } = true;
        public int FondoHeight { get; set; } = 80;

        public string ApplyColorTarget { get; set; } = "Fondo";
    }
}
