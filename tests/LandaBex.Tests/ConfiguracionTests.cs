/*
 * Checks the settings for the Calmezo top buttons. EnsureDefaultButtons must repair a saved list
 * in place. BuildDeck must turn a settings list into deck buttons whose children come from the
 * files in each configured folder. The deck test creates real folders under the test LocalAppData,
 * so BuildDeck's listing and filtering run against disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LandaBex.Models.Calmezo;
using LandaBex.Services.Calmezo;
using Xunit;

namespace LandaBex.Tests
{
    // Panel Calmezo de la página de ajustes: la lista guardada se repara al abrir la página y el
    // panel se construye desde ella.
    public class ConfiguracionTests
    {
        [Fact]
        public void Calmezo_BotonesGuardados_SeReparanConLosDeSerieYStatsDelante()
        {
            // Worked input: two Steam entries whose titles differ only in case, with the second
            // one holding a child. There is also a Custom entry titled Sonido with a foreign
            // folder, and a Custom entry titled Rendimiento.
            var guardados = new List<CalmezoTopButtonSetting>
            {
                new() { Title = "Steam", Type = CalmezoButtonType.Steam },
                new() { Title = "STEAM", Type = CalmezoButtonType.Steam, Children = { new CalmezoChildButtonSetting { Title = "Juego", TargetPath = "440" } } },
                new() { Title = "Sonido", Type = CalmezoButtonType.Custom, SourceFolder = "otra" },
                new() { Title = "Rendimiento", Type = CalmezoButtonType.Custom }
            };

            var r = CalmezoService.EnsureDefaultButtons(guardados);

            // The same instance comes back, so the repair changes the caller's list rather than
            // building a new one.
            Assert.Same(guardados, r);
            // The result is three buttons in fixed order: Stats, Steam, Sounds. The duplicate
            // Steam entry is merged away and the Custom entries are gone.
            Assert.Equal(new[] { CalmezoButtonType.Stats, CalmezoButtonType.Steam, CalmezoButtonType.Sounds }, r.Select(b => b.Type));
            // The Stats slot is expected to carry the saved title Rendimiento.
            Assert.Equal("Rendimiento", r[0].Title);
            // The merged Steam button keeps the child from the duplicate that had one.
            Assert.Equal("440", Assert.Single(r[1].Children).TargetPath);
            // The Sounds folder is reset to CalmezoStorageService.SoundsFolder, replacing the
            // saved otra.
            Assert.Equal(CalmezoStorageService.SoundsFolder, r[2].SourceFolder);

            // A null list yields the three defaults with their standard titles.
            Assert.Equal(new[] { "Stats", "Steam", "Sonidos" }, CalmezoService.EnsureDefaultButtons(null).Select(b => b.Title));
        }

        [Fact]
        public void Calmezo_Deck_ListaSonidosYArchivosDeSusCarpetas()
        {
            string sonidos = Path.Combine(TestEnvironment.LocalAppData, "deck-sonidos");
            string carpeta = Path.Combine(TestEnvironment.LocalAppData, "deck-carpeta");
            Directory.CreateDirectory(sonidos);
            Directory.CreateDirectory(carpeta);
            // Two audio files with different extension case, plus a text file and an image that
            // must not be listed as sounds.
            foreach (var f in new[] { "b.wav", "a.MP3", "nota.txt", "icono.png" })
                File.WriteAllBytes(Path.Combine(sonidos, f), new byte[] { 1 });
            foreach (var f in new[] { "juego.exe", "juego.jpg" })
                File.WriteAllBytes(Path.Combine(carpeta, f), new byte[] { 1 });
            string a = Path.Combine(sonidos, "a.MP3");

            var deck = new CalmezoService().BuildDeck(new List<CalmezoTopButtonSetting>
            {
                new() { Title = "Stats", Type = CalmezoButtonType.Stats },
                new()
                {
                    Title = "Sonidos", Type = CalmezoButtonType.Sounds, SourceFolder = sonidos,
                    Children = { new CalmezoChildButtonSetting { TargetPath = a, IconPath = Path.Combine(sonidos, "icono.png") } }
                },
                new() { Title = "Juegos", Type = CalmezoButtonType.Folder, SourceFolder = carpeta },
                new() { Title = "Falta", Type = CalmezoButtonType.Folder, SourceFolder = Path.Combine(carpeta, "no-existe") }
            });

            // A Stats button gets no children, even though it has no folder to read.
            Assert.Empty(deck[0].Children);
            // Only the audio files become children, sorted a before b and titled without their
            // extension; .MP3 is accepted despite its case.
            Assert.Equal(new[] { "a", "b" }, deck[1].Children.Select(c => c.Title));
            Assert.All(deck[1].Children, c => Assert.Equal("sound", c.Action));
            // The saved child whose TargetPath matches a.MP3 lends its custom icon to the built
            // child.
            Assert.Equal(Path.Combine(sonidos, "icono.png"), deck[1].Children[0].IconPath);
            Assert.Equal(a, deck[1].Children[0].TargetPath);

            var exe = deck[2].Children.Single(c => c.TargetPath.EndsWith("juego.exe"));
            // In a Folder button both files are listed, and the exe also takes the jpg with the
            // same base name as its icon.
            Assert.Equal(("file", Path.Combine(carpeta, "juego.jpg")), (exe.Action, exe.IconPath));
            Assert.Equal(2, deck[2].Children.Count);
            // A folder that does not exist gives an empty child list instead of an error.
            Assert.Empty(deck[3].Children);
        }
    }
}
