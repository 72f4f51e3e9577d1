/*
 * Tests the static helpers of MainWindow and the Calmezo file storage. The helpers cover the
 * three-part version string, an update check that reads a published version text through an
 * injected HttpClient, and the choice of close behaviour. CalmezoStorageService copies icons and
 * sounds into its own folders, renaming on a name clash with different content. The last test
 * saves the rewritten paths through LauncherSettings and checks them after a reload.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Models.Calmezo;
using LandaBex.Services.Calmezo;
using Xunit;

namespace LandaBex.Tests
{
    public class StartTests
    {
        /// <summary>
        /// A handler that always answers 200 with a fixed text and remembers the last URL asked
        /// for.
        /// </summary>
        private sealed class VersionPublicada : HttpMessageHandler
        {
            private readonly string _texto;
            public string Url;
            public VersionPublicada(string texto) => _texto = texto;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Url = request.RequestUri.ToString();
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(_texto) });
            }
        }

        [Fact]
        public async Task Actualizacion_SoloSiLaPublicadaEsMayor()
        {
            // La versión del título son tres cifras, las que compara la comprobación.
            Assert.Equal("1.0.0", MainWindow.GetVersion());

            // The trailing CRLF must be ignored: 1.0.1 is read as greater than 1.0.0.
            var nueva = new VersionPublicada("1.0.1\r\n");
            Assert.True(await MainWindow.HayVersionNuevaAsync(new HttpClient(nueva)));
            Assert.EndsWith("/LauncherVersion.txt", nueva.Url);

            // An equal version and text that is not a version both give false.
            Assert.False(await MainWindow.HayVersionNuevaAsync(new HttpClient(new VersionPublicada("1.0.0"))));
            Assert.False(await MainWindow.HayVersionNuevaAsync(new HttpClient(new VersionPublicada("<html>404</html>"))));
        }

        [Fact]
        public void Cierre_SinAjustesPregunta()
        {
            // Null settings fall back to asking.
            Assert.Equal(CloseBehavior.Ask, MainWindow.ElegirCierre(null));
            Assert.Equal(CloseBehavior.MinimizeToTray, MainWindow.ElegirCierre(new LauncherSettings { CloseBehavior = CloseBehavior.MinimizeToTray }));
        }

        [Fact]
        public void Calmezo_GuardaIconosYSonidosEnSuCarpetaYVuelvenAlCargar()
        {
            string fuera = Path.Combine(TestEnvironment.LocalAppData, "fuera");
            Directory.CreateDirectory(fuera);
            string icono = Path.Combine(fuera, "logo.png");
            string sonido = Path.Combine(fuera, "risa.wav");
            File.WriteAllBytes(icono, new byte[] { 1, 2, 3 });
            File.WriteAllBytes(sonido, new byte[] { 4, 5 });

            var boton = new CalmezoTopButtonSetting
            {
                Title = "Sonidos",
                Type = CalmezoButtonType.Sounds,
                IconPath = icono,
                SourceFolder = fuera,
                Children = { new CalmezoChildButtonSetting { Title = "risa", TargetPath = sonido, IconPath = icono, Action = "sound" } }
            };
            // Files outside the storage folders are copied in, and the button's paths are
            // rewritten to the copies; SourceFolder becomes the sounds folder itself.
            CalmezoStorageService.NormalizeButtonsForStorage(new List<CalmezoTopButtonSetting> { boton });

            Assert.Equal(Path.Combine(CalmezoStorageService.IconsFolder, "logo.png"), boton.IconPath);
            Assert.Equal(CalmezoStorageService.SoundsFolder, boton.SourceFolder);
            Assert.Equal(Path.Combine(CalmezoStorageService.SoundsFolder, "risa.wav"), boton.Children[0].TargetPath);
            // The sound copy must really exist on disk, not just its path.
            Assert.True(File.Exists(boton.Children[0].TargetPath));

            // Un icono distinto con el mismo nombre no pisa al guardado.
            File.WriteAllBytes(icono, new byte[] { 9, 9, 9, 9 });
            // Same name, different bytes: a _1 suffix is added before the extension.
            Assert.Equal(Path.Combine(CalmezoStorageService.IconsFolder, "logo_1.png"), CalmezoStorageService.CopyIconToStorage(icono));
            // Ni un sonido con el mismo nombre y tamaño pero otro contenido.
            File.WriteAllBytes(sonido, new byte[] { 6, 7 });
            // Both files are two bytes long, so the check compares content, not just size.
            Assert.Equal(Path.Combine(CalmezoStorageService.SoundsFolder, "risa_1.wav"), CalmezoStorageService.CopySoundToStorage(sonido));

            // Paths rewritten into storage must come back unchanged after a save and a reload.
            var ajustes = LauncherSettings.Load();
            ajustes.CalmezoButtons = new List<CalmezoTopButtonSetting> { boton };
            LauncherSettings.Save(ajustes);
            var leido = Assert.Single(LauncherSettings.Load().CalmezoButtons);
            Assert.Equal(boton.IconPath, leido.IconPath);
            Assert.Equal(boton.Children[0].TargetPath, Assert.Single(leido.Children).TargetPath);
        }
    }
}
