/*
 * Tests how LauncherSettings loads and saves its JSON file under the per-run LocalAppData folder.
 * It also covers the SettingsManager shared instance and DockConfigBuilder. Tests that call Borrar
 * start with no file and get defaults; the last two do not call it and work on whatever the shared
 * settings already hold. Loading applies a one-time HomePageMode migration and records its id, so
 * a later choice is not overwritten.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using LandaBex;
using LandaBex.Helpers;
using LandaBex.Models.Calmezo;
using LandaBex.Models.Devices;
using Xunit;

namespace LandaBex.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The same app folder also holds the torrent cache file checked in TorrentsTests.
        /// </summary>
        private static string Dir => Path.Combine(TestEnvironment.LocalAppData, "Inutil_Launcher");
        private static string SettingsFile => Path.Combine(Dir, "launcher_settings.json");

        private static void Borrar()
        {
            // Recursive delete, so the next Load sees a first start.
            if (Directory.Exists(Dir)) Directory.Delete(Dir, true);
        }

        [Fact]
        public void PrimerArranque_SinArchivo_DaDefectosYGuardarCreaLaCarpeta()
        {
            Borrar();
            // With no file, Load returns defaults instead of failing.
            var s = LauncherSettings.Load();
            Assert.True(s.DockEnabled);
            Assert.Equal("TorrentV2", s.HomePageMode);
            Assert.Equal(CloseBehavior.Ask, s.CloseBehavior);

            LauncherSettings.Save(s);
            Assert.True(File.Exists(SettingsFile));
            // Defaults of a first start carry the migration id, so the next load keeps them as saved.
            s.HomePageMode = "custom";
            LauncherSettings.Save(s);
            // Without the stored migration id the load would reset the mode to TorrentV2.
            Assert.Equal("custom", LauncherSettings.Load().HomePageMode);
        }

        [Fact]
        public void GuardarYCargar_ConservaLosValores()
        {
            Borrar();
            var s = LauncherSettings.Load();
            s.DockIconWidth = 40;
            s.DockPantallasActivas = new List<int> { 1, 2 };
            s.CloseBehavior = CloseBehavior.MinimizeToTray;
            s.ControllerMappings.Add(new ControllerButtonMapping { SystemId = "snes", ActionId = "A", ControllerInputCode = "Button:0" });
            // Children = { ... } adds to a list the type already creates, so Children must never
            // start out null.
            s.CalmezoButtons.Add(new CalmezoTopButtonSetting
            {
                Title = "Sonidos",
                Type = CalmezoButtonType.Sounds,
                Children = { new CalmezoChildButtonSetting { TargetPath = "a.wav", IconPath = "a.png" } }
            });
            LauncherSettings.Save(s);

            var r = LauncherSettings.Load();
            Assert.Equal(40, r.DockIconWidth);
            Assert.Equal(new[] { 1, 2 }, r.DockPantallasActivas);
            Assert.Equal(CloseBehavior.MinimizeToTray, r.CloseBehavior);
            // Nested mappings and Calmezo buttons with children survive the round trip.
            Assert.Equal("Button:0", Assert.Single(r.ControllerMappings).ControllerInputCode);
            var b = Assert.Single(r.CalmezoButtons);
            Assert.Equal(CalmezoButtonType.Sounds, b.Type);
            Assert.Equal("a.png", Assert.Single(b.Children).IconPath);
        }

        /// <summary>
        /// Text that is not JSON and a literal null both fall back to defaults, such as a
        /// DockIconWidth of 64.
        /// </summary>
        [Theory]
        [InlineData("{ esto no es json")]
        [InlineData("null")]
        public void ArchivoCorrupto_DaDefectos(string contenido)
        {
            Borrar();
            Directory.CreateDirectory(Dir);
            File.WriteAllText(SettingsFile, contenido);
            var s = LauncherSettings.Load();
            Assert.NotNull(s);
            Assert.Equal(64, s.DockIconWidth);
        }

        [Fact]
        public void MigracionDeInicio_SeAplicaUnaVezYSeGuarda()
        {
            Borrar();
            Directory.CreateDirectory(Dir);
            // A file without the migration id has its HomePageMode forced to TorrentV2, while
            // other values such as the width of 50 are kept.
            File.WriteAllText(SettingsFile, "{\"HomePageMode\":\"steam\",\"DockIconWidth\":50}");

            var s = LauncherSettings.Load();
            Assert.Equal("TorrentV2", s.HomePageMode);
            Assert.Equal(50, s.DockIconWidth);

            // The rewritten file carries the id, so a later choice survives the next load.
            var guardado = JsonDocument.Parse(File.ReadAllText(SettingsFile)).RootElement;
            Assert.False(string.IsNullOrEmpty(guardado.GetProperty("AppliedHomePageModeMigrationId").GetString()));
        }

        [Fact]
        public void UpdateSetting_CambiaLosAjustesCompartidosYLosGuarda()
        {
            // UpdateSetting applies the change to the shared settings and saves them, so a fresh
            // Load sees it.
            SettingsManager.UpdateSetting(x => x.VoipScreenDevice = "pantalla-2");
            Assert.Equal("pantalla-2", LauncherSettings.Load().VoipScreenDevice);
        }

        [Fact]
        public void DockConfigBuilder_CopiaLosAjustesDelDock()
        {
            // Only the shared instance is changed here, with no save; DockConfigBuilder reads from
            // that instance.
            var s = SettingsManager.Settings;
            s.DockEnTodasPantallas = false;
            s.DockPantallasActivas = new List<int> { 3 };
            s.DockIconWidth = 48; s.DockIconHeight = 50; s.DockIconSpacing = 6;
            s.DockIconCornerRadius = 2; s.DockIconPadding = 1; s.DockIconBackgroundHex = "#111111";
            s.DockAutoHide = false; s.DockAutoHideSegundos = 9;
            s.DockBackgroundHex = "#222222"; s.DockBackgroundTransparent = true;
            s.DockFondoAutoSize = false; s.DockFondoHeight = 70;

            var c = DockConfigBuilder.FromLauncherSettings();

            Assert.False(c.DockEnTodasPantallas);
            Assert.Equal(new[] { 3 }, c.PantallasActivas);
            Assert.Equal((48, 50, 6, 2, 1, "#111111"), (c.IconWidth, c.IconHeight, c.IconSpacing, c.IconCornerRadius, c.IconPadding, c.IconBackgroundHex));
            Assert.Equal((false, 9), (c.BarraAutoHide, c.BarraAutoHideSegundos));
            Assert.Equal(("#222222", true, false, 70), (c.BackgroundHex, c.BackgroundTransparent, c.FondoAutoSize, c.FondoHeight));

            // The config holds its own copy of the screen list.
            c.PantallasActivas.Add(4);
            // Adding 4 to the config's list leaves the settings list as { 3 }.
            Assert.Equal(new[] { 3 }, s.DockPantallasActivas);
        }
    }
}
