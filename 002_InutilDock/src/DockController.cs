/*
 * Runs the dock's two views, a list of launcher platforms and the games of one platform, on a
 * single form. CargarPlataformas reads DockPlataformas.json under the launcher folder, writing a
 * default file first if none exists. It adds one icon per valid platform, and clicking one runs
 * CargarJuegos, which shows that platform's games plus a "Volver" icon that rebuilds the platform
 * view. Both views end in ActualizarDock, which sizes the dock from the icon count and the current
 * DockManager config, applies the background and centres the form at the top of its screen.
 * Inicializar must be called once after construction to show the first view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using IconsHelper = InutilDock.Helpers.IconsHelper;
using InutilDock.Models;

namespace InutilDock
{
    public class DockController
    {
        private readonly Form _form;
        private readonly Screen _screen; 
        private readonly IconsHelper _icons;
        private readonly DockDataHelper _data;
        /// <summary>
        /// Root folder under LocalApplicationData; the platform list, the per-platform game files
        /// and the icons are all resolved against it.
        /// </summary>
        private readonly string _launcherRoot;

        /// <summary>
        /// Icon for the "Volver" entry, loaded once; a blank 48x48 bitmap stands in when return.png
        /// is absent so the entry still appears.
        /// </summary>
        private Image _returnImage;

        private List<Plataforma> _plataformas;

        /// <summary>
        /// Recomputed on every ActualizarDock; the 100 for _alto only holds until the first
        /// refresh.
        /// </summary>
        private int _ancho;
        private int _alto = 100;

        private FormBackgroundHelper.EstiloDeFondo _estiloFondo =
            FormBackgroundHelper.EstiloDeFondo.BlurRounded;

        /// <summary>
        /// The config given here goes only to IconsHelper; ActualizarDock reads
        /// DockManager.GetConfigActual() instead. Nothing is loaded until Inicializar runs.
        /// </summary>
        public DockController(Form form, Screen screen, DockConfig config)
        {
            _form = form;
            _screen = screen;
            _icons = new IconsHelper(_form, _screen, config);
            _data = new DockDataHelper();

            _launcherRoot = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Inutil_Launcher"
            );

            string plataformasFolder = Path.Combine(_launcherRoot, "icons", "Plataformas");
            string returnPath = Path.Combine(plataformasFolder, "return.png");

            if (File.Exists(returnPath))
                _returnImage = Image.FromFile(returnPath);
            else
                _returnImage = new Bitmap(48, 48);
        }

        public void Inicializar()
        {
            CargarPlataformas();
        }

        public void MouseSobreFormulario() => _icons.MouseSobreFormulario();

        private void CargarPlataformas()
        {
            string jsonPlataformas = Path.Combine(_launcherRoot, "DockPlataformas.json");
            
            // On first run a default three-platform file is written so the load below finds a
            // file.
            if(!(File.Exists(jsonPlataformas)))
            {   
                CrearArchivoDockPlataformas(jsonPlataformas);
            }
            
            _plataformas = _data.CargarLista<Plataforma>(jsonPlataformas);

            // Clears the current icons before rebuilding, so returning from a game view does not
            // stack platforms onto games.
            _icons.LimpiarSinMover();

            foreach (var p in _plataformas)
            {
                // Entries with EsValida false get no icon.
                if (!p.EsValida) continue;

                Image img = _data.CargarIcono(_launcherRoot, @"\Plataformas\" + p.IconPath);

                // Platform icons carry no executable, only a click action; each loop iteration
                // captures its own p, so every icon opens its own platform.
                _icons.AgregarIcono(
                    img,
                    p.Nombre,
                    null,
                    "",
                    () => CargarJuegos(p)
                );
            }

            ActualizarDock();
        }

        private void CargarJuegos(Plataforma plataforma)
        {
            _icons.LimpiarSinMover();

            // Plataforma.Json is a file name relative to the launcher root, e.g.
            // "steam_cache.json".
            string archivoJson = Path.Combine(_launcherRoot, plataforma.Json);

            List<JuegoBase> juegos = _data.CargarLista<JuegoBase>(archivoJson);

            foreach (var j in juegos)
            {
                // Game IconPath is passed as stored, while platform icons get the \Plataformas\
                // prefix added above.
                Image img = _data.CargarIcono(_launcherRoot, j.IconPath);
                // Game icons carry the executable and no click action.
                _icons.AgregarIcono(img, j.Nombre, j.Ejecutable, "", null);
            }

            // "Volver" is always added last and rebuilds the platform view by rereading
            // DockPlataformas.json.
            _icons.AgregarIcono(_returnImage, "Volver", null, "", () => CargarPlataformas());

            ActualizarDock();
        }

        private void ActualizarDock()
        {
            // Layout is recalculated first so the icon count and width below match the icons just
            // added.
            _icons.RecalcularLayout();

            DockConfig cfg = DockManager.GetConfigActual();

            int cantidadIconos = _icons.CantidadIconos;
            _ancho = _icons.CalcularAnchoNecesario(cantidadIconos);

            // With auto size and default config the height is 10 + 64 + 10 = 84; otherwise
            // FondoHeight is used as given.
            if (cfg.FondoAutoSize)
                _alto = cfg.PaddingTop + cfg.IconHeight + cfg.PaddingBottom;
            else
                _alto = cfg.FondoHeight;
           
            // With a transparent background this whole block is skipped and TransparencyKey is
            // left as it was.
            if (!cfg.BackgroundTransparent)
            {
                // Clears any transparency key so the painted background is not keyed out.
                _form.TransparencyKey = Color.Empty;

                try
                {
                    if (!cfg.BackgroundTransparent)
                    {
                        // An empty hex falls to the else branch, a dark grey with alpha 120.
                        if (!string.IsNullOrWhiteSpace(cfg.BackgroundHex))
                        {
                            try
                            {
                                FormBackgroundHelper.BaseColorOverride =
                                    System.Drawing.ColorTranslator.FromHtml(cfg.BackgroundHex);
                            }
                            catch (Exception ex)
                            {
                                // Un color no válido deja el de por defecto; fondo y medida se aplican igual.
                                System.Diagnostics.Debug.WriteLine("Color del dock no válido: " + ex.Message);
                                FormBackgroundHelper.BaseColorOverride = null;
                            }
                        }
                        else
                            FormBackgroundHelper.BaseColorOverride = Color.FromArgb(120, 20, 20, 20);

                        // UseAcrylic and RoundedCorners pick one of four styles; both default to
                        // true, giving AcrylicRounded.
                        var estilo = cfg.UseAcrylic
                            ? (cfg.RoundedCorners
                                ? FormBackgroundHelper.EstiloDeFondo.AcrylicRounded
                                : FormBackgroundHelper.EstiloDeFondo.Acrylic)
                            : (cfg.RoundedCorners
                                ? FormBackgroundHelper.EstiloDeFondo.BlurRounded
                                : FormBackgroundHelper.EstiloDeFondo.Blur);

                        FormBackgroundHelper.EstablecerFondo(_form, _ancho, _alto, estilo);
                    }
                }
                catch
                {
                    FormBackgroundHelper.BaseColorOverride = null;
                }
            }

            CentrarEnPantalla();
        }

        /// <summary>
        /// Overwrites any file at filepath with three valid entries: Steam, Epic Games and PC
        /// Games, each pointing to its own cache JSON.
        /// </summary>
        public void CrearArchivoDockPlataformas(string filepath)
        {
            var data = new[]
            {
                new PlataformaDockDTO 
                {
                    nombre = "Steam",
                    iconPath = "steam.png",
                    esValida = true,
                    json = "steam_cache.json"
                },
                new PlataformaDockDTO 
                {
                    nombre = "Epic Games",
                    iconPath = "epicgames.png",
                    esValida = true,
                    json = "epic_cache.json"
                },
                new PlataformaDockDTO 
                {
                    nombre = "PC Games",
                    iconPath = "pcgames.png",
                    esValida = true,
                    json = "pcgame_cache.json"
                }
            };

            var options = new JsonSerializerOptions { WriteIndented = true };
            string json = JsonSerializer.Serialize(data, options);

            File.WriteAllText(filepath, json);
        }

        /// <summary>
        /// Centres horizontally using the form's current width and pins it to the screen's top
        /// edge; on a screen at Left 0, 1920 wide, a 600-wide form goes to x = 0 + (1920 - 600) / 2
        /// = 660.
        /// </summary>
        private void CentrarEnPantalla()
        {
            _form.Location = new Point(
                _screen.Bounds.Left + (_screen.Bounds.Width - _form.Width) / 2,
                _screen.Bounds.Top  
            );
        }
    }
}
