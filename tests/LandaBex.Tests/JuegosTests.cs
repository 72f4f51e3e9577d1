/*
 * Exercises PC game discovery on folders built under the test LocalAppData. It covers library and
 * manifest parsing, executable selection with its launcher and redistributable filters, name
 * normalisation, and running-process detection. It also checks that a game moved between
 * PCGameHelper's sections is saved. Private parsing methods are reached by reflection on their
 * names, so renaming them or changing their parameters breaks these tests at run time rather than
 * at compile time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Inutil_Launcher.helpers;
using LandaBex.Helpers;
using LandaBex.Models;
using Xunit;

namespace LandaBex.Tests
{
    // SteamHelper lee la ruta de Steam del registro, que aquí no existe: las bibliotecas y los
    // .acf se leen con sus propios métodos sobre una carpeta de Steam hecha por la prueba.
    public class JuegosTests
    {
        private static readonly string Raiz = Path.Combine(TestEnvironment.LocalAppData, "juegos");

        /// <summary>
        /// Calls a non-public static SteamHelper method by name and casts the result. An unknown
        /// name makes GetMethod return null, and the call then throws NullReferenceException.
        /// </summary>
        private static T Privado<T>(string metodo, params object[] args) =>
            (T)typeof(SteamHelper).GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        /// <summary>
        /// Creates the parent folders first, and returns the path so setup and assertions share it.
        /// </summary>
        private static string Escribir(string ruta, string texto = "MZ")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            File.WriteAllText(ruta, texto);
            return ruta;
        }

        [Fact]
        public void BibliotecasDeSteamYManifiestosAcf()
        {
            string steam = Path.Combine(Raiz, "Steam"), otra = Path.Combine(Raiz, "SteamLibrary");
            Directory.CreateDirectory(Path.Combine(otra, "steamapps"));
            // The vdf lists three libraries: the main folder, a second library, and a folder that
            // is never created.
            Escribir(Path.Combine(steam, "steamapps", "libraryfolders.vdf"),
                $"\"libraryfolders\"\n{{\n\t\"0\"\n\t{{\n\t\t\"path\"\t\t\"{steam}\"\n\t}}\n\t\"1\"\n\t{{\n\t\t\"path\"\t\t\"{otra}\"\n\t}}\n" +
                $"\t\"2\"\n\t{{\n\t\t\"path\"\t\t\"{Path.Combine(Raiz, "NoExiste")}\"\n\t}}\n}}");
            string acf = Escribir(Path.Combine(otra, "steamapps", "appmanifest_413150.acf"),
                "\"AppState\"\n{\n\t\"appid\"\t\t\"413150\"\n\t\"name\"\t\t\"Stardew Valley\"\n\t\"installdir\"\t\t\"Stardew Valley\"\n" +
                "\t\"LastUpdated\"\t\t\"1700000000\"\n\t\"buildid\"\t\t\"12345\"\n}");

            // Only the two existing libraries come back, in file order. A folder without
            // libraryfolders.vdf yields an empty list.
            Assert.Equal(new[] { steam, otra }, Privado<List<string>>("ObtenerLibreriasSteam", steam));
            Assert.Empty(Privado<List<string>>("ObtenerLibreriasSteam", otra)); // sin libraryfolders.vdf

            var juego = Privado<SteamGame>("ParsearAcf", acf);
            // Every manifest field is read as written. LastUpdated is expected to be read as Unix
            // seconds and converted to the DateTime on the next line.
            Assert.Equal(("413150", "Stardew Valley", "Stardew Valley", "12345"), (juego.AppId, juego.Name, juego.InstallDir, juego.BuildId));
            Assert.Equal(new System.DateTime(2023, 11, 14, 22, 13, 20), juego.LastUpdate);
            // A manifest that lacks appid and name parses to null.
            Assert.Null(Privado<SteamGame>("ParsearAcf", Escribir(Path.Combine(otra, "steamapps", "roto.acf"), "\"installdir\" \"x\"")));
        }

        [Fact]
        public void ElExeDelJuegoSaltaLanzadoresYRedistribuibles()
        {
            string carpeta = Path.Combine(Raiz, "common", "Dark Saga III");
            // Worked selection: a launcher at the root, a copy inside _CommonRedist, an
            // uninstaller and bin/DarkSaga3.exe. Only the bin exe is expected to win.
            Escribir(Path.Combine(carpeta, "DarkSagaLauncher.exe"));
            Escribir(Path.Combine(carpeta, "_CommonRedist", "DarkSaga3.exe"));
            Escribir(Path.Combine(carpeta, "unins000.exe"));
            string bueno = Escribir(Path.Combine(carpeta, "bin", "DarkSaga3.exe"));
            var juego = new SteamGame { Name = "Dark Saga III", InstallFullPath = carpeta };

            Assert.Equal(bueno, SteamHelper.BuscarExeJuego(juego));

            // El exe con el nombre exacto en la raíz gana sin puntuar
            string directo = Escribir(Path.Combine(carpeta, "Dark Saga III.exe"));
            Assert.Equal(directo, SteamHelper.BuscarExeJuego(juego));
            // A missing install folder returns null instead of throwing.
            Assert.Null(SteamHelper.BuscarExeJuego(new SteamGame { Name = "X", InstallFullPath = Path.Combine(Raiz, "NoExiste") }));

            // Una palabra de la lista negra que forma parte del nombre del juego no descarta su exe
            string crash = Path.Combine(Raiz, "common", "Crash Rally");
            string exeCrash = Escribir(Path.Combine(crash, "bin", "CrashRally.exe"));
            Assert.Equal(exeCrash, SteamHelper.BuscarExeJuego(new SteamGame { Name = "Crash Rally", InstallFullPath = crash }));
            // EpicGamesService.BuscarExeJuego applies the same rule to an EpicGame.
            Assert.Equal(exeCrash, EpicGamesService.BuscarExeJuego(new EpicGame { DisplayName = "Crash Rally", InstallLocation = crash }));
        }

        [Fact]
        public void NombresNormalizadosYNumerosRomanos()
        {
            // Normalising lowercases the name, strips the accent and drops punctuation and spaces:
            // "Éclair: Part 2" becomes eclairpart2.
            Assert.Equal("eclairpart2", SteamHelper.NormalizarNombre("Éclair: Part 2"));
            Assert.Equal("game 7", SteamHelper.ConvertRomanToArabic("Game VII"));
            // Each roman numeral word is converted separately and the result is lowercased.
            Assert.Equal("saga 8 vivid 4", SteamHelper.ConvertRomanToArabic("Saga VIII Vivid IV"));
            Assert.True(SteamHelper.LooksLikeBlacklistedExe("setup_x64.exe", "game"));
            // ds.exe counts as blacklisted even when the normalised name is ds, while
            // DarkSaga3.exe with its own name does not.
            Assert.True(SteamHelper.LooksLikeBlacklistedExe("ds.exe", "ds"));
            Assert.False(SteamHelper.LooksLikeBlacklistedExe("DarkSaga3.exe", "darksaga3"));
        }

        [Fact]
        public void EstaCorriendo_PorCarpetaDeInstalacionYNombreEntero()
        {
            // The test host process stands in for a running game, since it is surely alive while
            // the test runs.
            using var actual = System.Diagnostics.Process.GetCurrentProcess();
            string carpeta = Path.GetDirectoryName(actual.MainModule.FileName);

            // El proceso se reconoce por la ruta completa de su carpeta, no por su nombre corto
            Assert.True(SteamHelper.EstaCorriendo(new SteamGame
            {
                Name = "Juego Sin Proceso Propio", InstallDir = Path.GetFileName(carpeta), InstallFullPath = carpeta
            }));
            // Un título que solo contiene el nombre de un proceso no está en marcha
            Assert.False(SteamHelper.EstaCorriendo(new SteamGame
            {
                Name = "The " + actual.ProcessName + " Chronicles", InstallDir = "Chronicles",
                InstallFullPath = Path.Combine(Raiz, "NoCorre")
            }));
        }

        [Fact]
        public void PCGames_SeccionCambiadaSobreviveAGuardarYRecargar()
        {
            var secciones = PCGameHelper.CargarSeccionesJuegos();
            var juego = new JuegoIndividual { Nombre = "Juego movido", RutaEjecutable = "/juego.exe" };
            PCGameHelper.AñadirJuego(juego, "Origen");

            // El diálogo de edición cambia la sección y guarda
            juego.Seccion = "Destino";
            PCGameHelper.GuardarCambiosPublico();

            // La recarga rellena la misma colección que tiene la página
            Assert.Same(secciones, PCGameHelper.CargarSeccionesJuegos());
            // After the save and reload the game appears only under Destino; the Origen section
            // remains but is empty.
            Assert.Empty(secciones.Single(s => s.Nombre == "Origen").Juegos);
            Assert.Equal("Destino", secciones.Single(s => s.Nombre == "Destino").Juegos.Single(j => j.Nombre == "Juego movido").Seccion);
        }
    }
}
