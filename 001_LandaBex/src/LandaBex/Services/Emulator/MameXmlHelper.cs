using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace LandaBex.Services.Emulator;

/// <summary>
/// Títulos "bonitos" de MAME 2003: lee el listado mame2003.xml que está junto a las ROMs
/// (&lt;game name="kof98"&gt;&lt;description&gt;The King of Fighters '98&lt;/description&gt;) y da el título
/// por el nombre del fichero de la ROM.
/// </summary>
public static class MameXmlHelper
{
    private static readonly HttpClient _http = new();
    private static readonly Dictionary<string, string> _titulos = new(StringComparer.OrdinalIgnoreCase);
    private static Task? _carga;

    // Descarga el listado una sola vez; un fallo deja los títulos del servidor y se reintenta en la siguiente llamada.
    public static Task EnsureMame2003TitlesAsync(string romUrl)
    {
        lock (_titulos)
        {
            if (_titulos.Count == 0 && (_carga == null || _carga.IsCompleted))
                _carga = CargarDesdeServidorAsync(romUrl);

            return _carga ?? Task.CompletedTask;
        }
    }

    private static async Task CargarDesdeServidorAsync(string romUrl)
    {
        try
        {
            var xmlUrl = new Uri(new Uri(romUrl), "mame2003.xml");
            CargarTitulos(await _http.GetStringAsync(xmlUrl));
        }
        catch (Exception ex)
        {
            Console.WriteLine("❌ Error cargando títulos MAME: " + ex.Message);
        }
    }

    internal static void CargarTitulos(string xml)
    {
        var juegos = XDocument.Parse(xml).Descendants()
            .Where(e => e.Name.LocalName == "game" || e.Name.LocalName == "machine");

        lock (_titulos)
        {
            foreach (var juego in juegos)
            {
                var nombre = (string?)juego.Attribute("name");
                var descripcion = juego.Elements().FirstOrDefault(e => e.Name.LocalName == "description")?.Value.Trim();

                if (!string.IsNullOrWhiteSpace(nombre) && !string.IsNullOrWhiteSpace(descripcion))
                    _titulos[nombre] = descripcion;
            }
        }
    }

    // "https://roms.example/mame2003/kof98.zip" -> "The King of Fighters '98"; null si no está en el listado.
    public static string? GetMameTitleFromRomUrl(string romUrl)
    {
        if (string.IsNullOrWhiteSpace(romUrl))
            return null;

        var ruta = Uri.TryCreate(romUrl, UriKind.Absolute, out var uri) ? Uri.UnescapeDataString(uri.AbsolutePath) : romUrl;
        var nombre = Path.GetFileNameWithoutExtension(ruta);

        lock (_titulos)
        {
            return _titulos.TryGetValue(nombre, out var titulo) ? titulo : null;
        }
    }
}
