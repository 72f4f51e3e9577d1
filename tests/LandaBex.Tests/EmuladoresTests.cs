/*
 * Covers emulator support. EmulatorControlProfiles looks up a profile by system id or alias and
 * falls back to a generic profile. The NES profile is searched by action and by controller input.
 * MameXmlHelper keeps titles from an XML listing keyed by ROM file name. RomsApiClient is tested
 * against HandlerGrabador, which answers according to the request path.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using LandaBex.Models.Emulator;
using LandaBex.Services.Emulator;
using WinIU3_Dalletro_Launcher.Services.Api;
using Xunit;

namespace LandaBex.Tests
{
    public class EmuladoresTests
    {
        [Theory]
        [InlineData("snes", "snes", "Super Nintendo")]
        [InlineData(" Genesis ", "segamd", "Sega Mega Drive")]
        [InlineData("mame2003", "mame", null)]
        [InlineData("3do", "generic", "Genérico")]
        [InlineData("", "generic", "Genérico")]
        public void PerfilDeControles_PorSistemaYAlias(string sistema, string perfil, string nombre)
        {
            var p = EmulatorControlProfiles.GetOrDefault(sistema);
            Assert.Equal(perfil, p.SystemId);
            // The mame row passes a null name, so only its id is checked.
            if (nombre != null) Assert.Equal(nombre, p.DisplayName);
            // TryGet succeeds exactly when GetOrDefault did not need the generic fallback.
            Assert.Equal(perfil != "generic", EmulatorControlProfiles.TryGet(sistema, out _));
        }

        [Fact]
        public void PerfilNes_MapeaEntradasDelMandoAAcciones()
        {
            var nes = EmulatorControlProfiles.GetOrDefault("nes");
            // FaceBottom maps to the A action, and action ids match regardless of case.
            Assert.Equal("A", nes.FindByControllerInput(EmulatorControllerInputCode.FaceBottom).ActionId);
            Assert.Equal("START", nes.FindByActionId("start").ActionId);
            Assert.Equal("ENTER", nes.FindByActionId("START").KeyboardDisplay);
            // An unmapped input and a blank action id both return null rather than throwing.
            Assert.Null(nes.FindByControllerInput(EmulatorControllerInputCode.LeftTrigger));
            Assert.Null(nes.FindByActionId(" "));
        }

        [Fact]
        public async Task TitulosMame_SeLeenDelListadoJuntoALasRoms()
        {
            // Titles come from the description of both game and machine elements and are trimmed.
            // An entry without a description gets no title. The titles stay loaded in
            // MameXmlHelper for later calls.
            MameXmlHelper.CargarTitulos("<mame><game name=\"kof98\"><description>The King of Fighters '98</description></game>"
                + "<machine name=\"sf2\"><description> Street Fighter II </description></machine><game name=\"sinnombre\"/></mame>");

            Assert.Equal("The King of Fighters '98", MameXmlHelper.GetMameTitleFromRomUrl("https://roms.example/mame2003/kof98.zip"));
            // The key is the file name without .zip, with the query ignored and case not mattering
            // (SF2 finds sf2).
            Assert.Equal("Street Fighter II", MameXmlHelper.GetMameTitleFromRomUrl("https://roms.example/mame2003/SF2.zip?v=1"));
            Assert.Null(MameXmlHelper.GetMameTitleFromRomUrl("https://roms.example/mame2003/sinnombre.zip"));
            Assert.Null(MameXmlHelper.GetMameTitleFromRomUrl(""));

            // Ya hay títulos: no se vuelve a pedir el listado.
            await MameXmlHelper.EnsureMame2003TitlesAsync("https://roms.example/mame2003/kof98.zip");
            // A bare file name works as well as a full URL.
            Assert.Equal("The King of Fighters '98", MameXmlHelper.GetMameTitleFromRomUrl("kof98.zip"));
        }

        [Fact]
        public async Task ClienteRoms_ListaSistemasYRomsYUnFalloDaNull()
        {
            // The systems path and the Game Boy path, whose space must arrive encoded as %20,
            // return JSON; every other path returns 404.
            var h = new HandlerGrabador(r => r.RequestUri.AbsolutePath == "/api/Roms/systems"
                ? HandlerGrabador.Json("[\"nes\",\"mame\"]")
                : r.RequestUri.AbsolutePath == "/api/Roms/Game%20Boy"
                    ? HandlerGrabador.Json("[{\"title\":\"Tetris\",\"system\":\"Game Boy\",\"fileUrl\":\"https://roms.example/gb/tetris.gb\"}]")
                    : HandlerGrabador.Json("", HttpStatusCode.NotFound));
            var api = new RomsApiClient(new HttpClient(h));

            Assert.Equal(new[] { "nes", "mame" }, await api.ObtenerSistemasAsync());
            var rom = Assert.Single(await api.ObtenerRomsPorSistemaAsync("Game Boy"));
            Assert.Equal("Tetris", rom.Title);
            Assert.Equal("https://roms.example/gb/tetris.gb", rom.FileUrl);
            // A failed status gives null, not an empty list and not an exception.
            Assert.Null(await api.ObtenerRomsPorSistemaAsync("vb"));
        }
    }
}
