/*
 * Drives the dock's Windows Forms bar end to end. Each test gets a fresh data folder.
 * DockManager.Inicializar reads DockPlataformas.json from that folder, or writes it, and opens the
 * bar. The test then inspects the bar's PictureBox icons and clicks them. A click on a platform
 * swaps the icons for that platform's games plus a return icon, and a click on a game starts its
 * executable. DockManager.BarrasActivas is static, so Dispose must close it and clear it, or the
 * next test's Assert.Single would see old bars.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using InutilDock;
using InutilDock.Helpers;
using InutilDock.Models;
using Xunit;

namespace InutilDock.Tests
{
    // Corre bajo Mono con Xvfb: %LocalAppData% es XDG_DATA_HOME, que cada prueba apunta a una carpeta temporal.
    public class DockTests : IDisposable
    {
        private readonly string _datos = Path.Combine(Path.GetTempPath(), "dock_" + Guid.NewGuid().ToString("N"));
        private readonly string _raiz;

        public DockTests()
        {
            _raiz = Path.Combine(_datos, "Inutil_Launcher");
            Directory.CreateDirectory(Path.Combine(_raiz, "icons", "Plataformas"));
            // This must be set before any DockManager call in the test, because the class comment
            // ties %LocalAppData% to this variable.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _datos);
        }

        public void Dispose()
        {
            DockManager.BarrasActivas.ForEach(b => b.Close());
            DockManager.BarrasActivas.Clear();
            try { Directory.Delete(_datos, true); } catch { }
        }

        private static BarraIconos AbrirDock()
        {
            // Showing the bar on one screen only keeps the bar count at one, which Assert.Single
            // needs.
            DockManager.Inicializar(new DockConfig { DockEnTodasPantallas = false });
            return Assert.Single(DockManager.BarrasActivas);
        }

        /// <summary>
        /// Sorting by Left gives the on-screen order, so index 0 is the leftmost icon and the
        /// return icon comes after the games.
        /// </summary>
        private static List<PictureBox> Iconos(Form barra) =>
            barra.Controls.OfType<PictureBox>().OrderBy(p => p.Left).ToList();

        /// <summary>
        /// OnMouseUp is protected, so reflection calls it with a left-button release; this runs the
        /// dock's click handling without a real pointer under Xvfb.
        /// </summary>
        private static void Clic(Control c) =>
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });

        private static string GuardarPng(string ruta, Color color)
        {
            using var bmp = new Bitmap(32, 32);
            using (var g = Graphics.FromImage(bmp)) g.Clear(color);
            bmp.Save(ruta, ImageFormat.Png);
            return ruta;
        }

        private static Color Centro(PictureBox pic) => ((Bitmap)pic.Image).GetPixel(pic.Image.Width / 2, pic.Image.Height / 2);

        [Fact]
        public void SinArchivo_EscribePlataformasPorDefectoYLasMuestra()
        {
            var barra = AbrirDock();

            var plataformas = JsonSerializer.Deserialize<List<Plataforma>>(
                File.ReadAllText(Path.Combine(_raiz, "DockPlataformas.json")))!;
            // With no DockPlataformas.json, Inicializar writes these three defaults and shows one
            // icon for each.
            Assert.Equal(new[] { "Steam", "Epic Games", "PC Games" }, plataformas.Select(p => p.Nombre));
            Assert.Equal(new[] { "steam_cache.json", "epic_cache.json", "pcgame_cache.json" }, plataformas.Select(p => p.Json));
            Assert.Equal(3, Iconos(barra).Count);
        }

        [Fact]
        public void AnchoNecesario_SegunCantidadDeIconos()
        {
            var config = new DockConfig();
            var icons = new IconsHelper(new Form(), Screen.PrimaryScreen, config);

            // The width is 24, plus 64 per icon, plus 14 between icons, and zero icons still
            // reserve one 64 slot, giving 88. Three icons give 24 + 192 + 28 = 244, the width of
            // the default dock.
            Assert.Equal(24 + 64, icons.CalcularAnchoNecesario(0));
            Assert.Equal(24 + 3 * 64 + 2 * 14, icons.CalcularAnchoNecesario(3));
            Assert.Equal(24 + 3 * 64 + 2 * 14, AbrirDock().Width);
        }

        [Fact]
        public void ColorDeFondoNoValido_LaBarraTomaSuAnchoYElColorPorDefecto()
        {
            // "#zz" is not a valid colour, yet the bar must still size itself to 244 and fall back
            // to RGB 20, 20, 20.
            DockManager.Inicializar(new DockConfig { DockEnTodasPantallas = false, BackgroundHex = "#zz" });
            var barra = Assert.Single(DockManager.BarrasActivas);

            Assert.Equal(24 + 3 * 64 + 2 * 14, barra.Width);
            Assert.Equal(Color.FromArgb(20, 20, 20).ToArgb(), barra.BackColor.ToArgb());
        }

        [Fact]
        public void PlataformasYJuegosDesdeJson_ClicMuestraJuegosConVolverYVuelve()
        {
            GuardarPng(Path.Combine(_raiz, "icons", "Plataformas", "steam.png"), Color.Red);
            string iconoJuego = GuardarPng(Path.Combine(_datos, "juego.png"), Color.Lime);
            // The entry with esValida false is left out, and PC Games stays even though
            // pcgames.png does not exist, so two icons show.
            File.WriteAllText(Path.Combine(_raiz, "DockPlataformas.json"), @"[
                { ""nombre"": ""Steam"", ""iconPath"": ""steam.png"", ""esValida"": true, ""json"": ""steam_cache.json"" },
                { ""nombre"": ""Oculta"", ""iconPath"": ""x.png"", ""esValida"": false, ""json"": ""x.json"" },
                { ""nombre"": ""PC Games"", ""iconPath"": ""pcgames.png"", ""esValida"": true, ""json"": ""pcgame_cache.json"" }
            ]");
            // "Uno otra vez" has the same executable as "Uno", so only two games plus the return
            // icon are expected.
            File.WriteAllText(Path.Combine(_raiz, "steam_cache.json"), $@"[
                {{ ""nombre"": ""Uno"", ""ejecutable"": ""/bin/true"", ""iconPath"": ""{iconoJuego}"" }},
                {{ ""nombre"": ""Dos"", ""ejecutable"": ""/bin/false"", ""iconPath"": """" }},
                {{ ""nombre"": ""Uno otra vez"", ""ejecutable"": ""/bin/true"", ""iconPath"": """" }}
            ]");

            var barra = AbrirDock();
            var plataformas = Iconos(barra);
            Assert.Equal(2, plataformas.Count);
            // Red at the centre shows the Steam icon was loaded from icons/Plataformas by its file
            // name.
            Assert.Equal(Color.Red.ToArgb(), Centro(plataformas[0]).ToArgb());

            Clic(plataformas[0]);
            var juegos = Iconos(barra);
            Assert.Equal(3, juegos.Count); // Uno, Dos (el repetido no entra) y Volver
            Assert.Equal(Color.Lime.ToArgb(), Centro(juegos[0]).ToArgb());

            // The third icon is the return icon, and clicking it brings back the two platforms.
            Clic(juegos[2]);
            Assert.Equal(2, Iconos(barra).Count);
        }

        [Fact]
        public void ClicEnJuego_IniciaSuEjecutable()
        {
            string marca = Path.Combine(_datos, "lanzado.txt");
            string juego = Path.Combine(_datos, "juego.sh");
            File.WriteAllText(juego, "#!/bin/sh\necho ok > '" + marca + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + juego).WaitForExit();
            File.WriteAllText(Path.Combine(_raiz, "DockPlataformas.json"),
                @"[{ ""nombre"": ""PC Games"", ""iconPath"": """", ""esValida"": true, ""json"": ""pcgame_cache.json"" }]");
            File.WriteAllText(Path.Combine(_raiz, "pcgame_cache.json"),
                $@"[{{ ""nombre"": ""Juego"", ""ejecutable"": ""{juego}"", ""iconPath"": """" }}]");

            var barra = AbrirDock();
            Clic(Iconos(barra)[0]);
            // The first click opens PC Games, and the second hits its only game, which sits left
            // of the return icon.
            Clic(Iconos(barra)[0]);

            // This polls up to 50 times at 100 ms, about five seconds, because the script writes
            // the marker from its own process.
            for (int i = 0; i < 50 && !File.Exists(marca); i++) Thread.Sleep(100);
            Assert.True(File.Exists(marca));
        }
    }
}
