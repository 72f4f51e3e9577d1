/*
 * Exercises TvHelper's saving of TV platforms grouped into named sections, using a JSON file under
 * the test's LocalAppData folder. Each test starts from a deleted file and a fresh load. It then
 * adds, edits or removes platforms and sections and reloads from disk to check what was saved,
 * including an empty section name, repeated sections, a corrupt file and relative URLs.
 */
using System;
using System.IO;
using System.Linq;
using LandaBex.Helpers;
using LandaBex.Models;
using Xunit;

namespace LandaBex.Tests
{
    // TvHelper guarda en %LocalAppData%\Inutil_Launcher, la carpeta que TestEnvironment crea para la prueba.
    public class TvTests
    {
        /// <summary>
        /// Path the helper is expected to write to; tests check that it exists and overwrite it to
        /// simulate a damaged file.
        /// </summary>
        private static readonly string Archivo = Path.Combine(TestEnvironment.LocalAppData, "Inutil_Launcher", "tv_plataformas.json");

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one: the folder
        /// must exist before the delete, and loading after the delete clears sections an earlier
        /// test left in memory.
        /// </summary>
        public TvTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Archivo));
            File.Delete(Archivo);
            TvHelper.CargarSecciones();
        }

        /// <summary>
        /// Reads the file again and picks one section by exact name; Single throws if it is missing
        /// or repeated.
        /// </summary>
        private static SeccionTv Recargar(string nombre) => TvHelper.CargarSecciones().Single(s => s.Nombre == nombre);

        [Fact]
        public void PlataformaAñadidaYEditadaSeGuardaYSeCargaDeLaCarpeta()
        {
            var secciones = TvHelper.CargarSecciones();
            TvHelper.AñadirPlataforma(new TvPlataforma { Nombre = "Plex", Url = "https://watch.plex.tv" }, "Cine");

            Assert.True(File.Exists(Archivo));
            var plex = Assert.Single(Recargar("Cine").Plataformas);
            // The list from the first load must still be the one Secciones exposes after Recargar
            // reloaded, so loading refills that instance instead of replacing it.
            Assert.Same(secciones, TvHelper.Secciones);
            Assert.Equal(("Plex", "https://watch.plex.tv", "Cine"), (plex.Nombre, plex.Url, plex.Seccion));

            // Editing the loaded object in place and calling GuardarCambios is enough to persist
            // the new URL.
            plex.Url = "https://app.plex.tv";
            TvHelper.GuardarCambios();
            Assert.Equal("https://app.plex.tv", Recargar("Cine").Plataformas.Single().Url);
        }

        [Fact]
        public void SinSeccionVaAGeneralYLasSeccionesNoSeRepiten()
        {
            // An empty section name puts the platform in General, so the later
            // AñadirSeccion("General") must not add a second one.
            TvHelper.AñadirPlataforma(new TvPlataforma { Nombre = "Twitch", Url = "https://twitch.tv" }, "");
            TvHelper.AñadirSeccion("General");
            TvHelper.AñadirSeccion("Deportes");

            Assert.Equal(new[] { "General", "Deportes" }, TvHelper.CargarSecciones().Select(s => s.Nombre));
            Assert.Equal("General", Recargar("General").Plataformas.Single().Seccion);
        }

        [Fact]
        public void EliminarQuitaPlataformaPorNombreYSeccionYLoGuarda()
        {
            TvHelper.AñadirPlataforma(new TvPlataforma { Nombre = "Netflix", Url = "https://netflix.com" }, "Series");
            TvHelper.AñadirPlataforma(new TvPlataforma { Nombre = "Max", Url = "https://max.com" }, "Series");
            TvHelper.AñadirSeccion("Vacia");

            // The uppercase name still removes Netflix, so the match ignores case; Max in the same
            // section stays.
            TvHelper.EliminarPlataforma("NETFLIX");
            TvHelper.EliminarSeccion("Vacia");

            var secciones = TvHelper.CargarSecciones();
            Assert.Equal("Series", Assert.Single(secciones).Nombre);
            Assert.Equal("Max", Assert.Single(secciones[0].Plataformas).Nombre);
        }

        [Fact]
        public void ArchivoDañadoDejaLaListaVacia()
        {
            // Unparseable JSON gives an empty list rather than an exception.
            File.WriteAllText(Archivo, "{ no es json");
            Assert.Empty(TvHelper.CargarSecciones());
        }

        [Fact]
        public void SoloUnaUrlAbsolutaEsValida()
        {
            Assert.True(new TvPlataforma { Url = "https://watch.plex.tv" }.EsValida);
            Assert.False(new TvPlataforma { Url = "tv/list" }.EsValida);
        }
    }
}
