/*
 * Checks the launcher's file caches under TestEnvironment.LocalAppData: the server list's save,
 * read and ten-minute expiry, and the emptying of the icon folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LandaBex.Domain;
using LandaBex.Helpers.Cache;
using WinIU3_Dalletro_Launcher.Helpers.Cache;
using Xunit;

namespace LandaBex.Tests
{
    public class CacheTests
    {
        /// <summary>
        /// The server cache sits under InutilLauncher, while the icons sit under Inutil_Launcher.
        /// </summary>
        private static string ServidoresFile =>
            Path.Combine(TestEnvironment.LocalAppData, "InutilLauncher", "cache", "servidores_simple.json");

        [Fact]
        public async Task ServidoresCache_GuardaYDevuelveMientrasNoCaduca()
        {
            await ServidoresCacheHelper.SaveAsync(new List<ServidorSimpleDto> { new ServidorSimpleDto { Id = "s1", Nombre = "DayZ" } });
            var lista = await ServidoresCacheHelper.TryGetAsync();
            Assert.Equal("DayZ", Assert.Single(lista).Nombre);
        }

        [Theory]
        [InlineData(11, false)]
        [InlineData(9, true)]
        public async Task ServidoresCache_CaducaALosDiezMinutos(int minutos, bool valida)
        {
            // The stamp is written in round-trip "o" format, in UTC. 11 minutes old must read as
            // expired (null), and 9 minutes as valid.
            var fecha = DateTime.UtcNow.AddMinutes(-minutos).ToString("o");
            Directory.CreateDirectory(Path.GetDirectoryName(ServidoresFile));
            File.WriteAllText(ServidoresFile, "{\"UltimaActualizacion\":\"" + fecha + "\",\"Servidores\":[{\"Id\":\"s1\"}]}");
            Assert.Equal(valida, await ServidoresCacheHelper.TryGetAsync() != null);

            // A file that is not JSON must give null rather than throw.
            File.WriteAllText(ServidoresFile, "roto");
            Assert.Null(await ServidoresCacheHelper.TryGetAsync());
        }

        [Fact]
        public void ClearCacheIconos_VaciaLaCarpetaPeroLaConserva()
        {
            var icons = Path.Combine(TestEnvironment.LocalAppData, "Inutil_Launcher", "icons");
            Directory.CreateDirectory(Path.Combine(icons, "steam_icons"));
            File.WriteAllText(Path.Combine(icons, "steam_icons", "a.png"), "x");
            File.WriteAllText(Path.Combine(icons, "b.png"), "x");

            // This removes both loose files and subfolders such as steam_icons, yet leaves the
            // icons folder itself in place.
            CacheHelper.ClearCacheIconos();

            Assert.True(Directory.Exists(icons));
            Assert.Empty(Directory.GetFileSystemEntries(icons));
        }
    }
}
