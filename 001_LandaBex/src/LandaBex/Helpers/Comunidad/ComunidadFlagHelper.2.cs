/*
 * Maps a free-text region or city to a flag image inside the app package. Lookup has two stages: a
 * normalization table turns a variant (region name, province or city, with and without accents)
 * into one official name, and a second table turns that official name into a PNG file name. Both
 * tables compare case-insensitively but not accent-insensitively, which is why accented and
 * unaccented spellings are listed separately (e.g. "Cádiz" and "Cadiz"). Anything unrecognized
 * produces an empty string rather than a default flag.
 */
using System;
using System.Collections.Generic;

namespace LandaBex.Helpers.Comunidad
{
    public static class ComunidadFlagHelper
    {
        private const string BasePath = "ms-appx:///Assets/Banderas/";

        // 🔹 Variaciones → nombre oficial
        private static readonly Dictionary<string, string> _normalizacion =
            new(StringComparer.OrdinalIgnoreCase)
            {
                // Holanda
                ["Holanda"] = "Holanda",
                ["Ansterdand"] = "Holanda",

                // Galicia
                ["Galicia"] = "Galicia",
                ["A Coruña"] = "Galicia",
                ["La Coruña"] = "Galicia",
                ["Lugo"] = "Galicia",
                ["Ourense"] = "Galicia",
                ["Orense"] = "Galicia",
                ["Pontevedra"] = "Galicia",

                // Andalucía
                ["Andalucía"] = "Andalucía",
                ["Sevilla"] = "Andalucía",
                ["Cádiz"] = "Andalucía",
                ["Cadiz"] = "Andalucía",
                ["Málaga"] = "Andalucía",
                ["Malaga"] = "Andalucía",
                ["Granada"] = "Andalucía",
                ["Córdoba"] = "Andalucía",
                ["Cordoba"] = "Andalucía",
                ["Jaén"] = "Andalucía",
                ["Jaen"] = "Andalucía",
                ["Huelva"] = "Andalucía",
                ["Almería"] = "Andalucía",
                ["Almeria"] = "Andalucía",

                // País Vasco
                ["País Vasco"] = "País Vasco",
                ["Pais Vasco"] = "País Vasco",
                ["Bizkaia"] = "País Vasco",
                ["Vizcaya"] = "País Vasco",
                ["Gipuzkoa"] = "País Vasco",
                ["Guipúzcoa"] = "País Vasco",
                ["Álava"] = "País Vasco",
                ["Alava"] = "País Vasco",

                // Madrid (solo comunidad)
                ["Madrid"] = "Madrid",

                // Castilla y León
                ["Castilla y León"] = "Castilla y León",
                ["Valladolid"] = "Castilla y León",
                ["Burgos"] = "Castilla y León",
                ["León"] = "Castilla y León",
                ["Leon"] = "Castilla y León",
                ["Salamanca"] = "Castilla y León",
                ["Palencia"] = "Castilla y León",
                ["Zamora"] = "Castilla y León",
                ["Soria"] = "Castilla y León",
                ["Segovia"] = "Castilla y León",
                ["Ávila"] = "Castilla y León",
                ["Avila"] = "Castilla y León",

                // Castilla-La Mancha
                ["Castilla-La Mancha"] = "Castilla-La Mancha",
                ["Toledo"] = "Castilla-La Mancha",
                ["Ciudad Real"] = "Castilla-La Mancha",
                ["Cuenca"] = "Castilla-La Mancha",
                ["Guadalajara"] = "Castilla-La Mancha",
                ["Albacete"] = "Castilla-La Mancha",

                // Cataluña
                ["Cataluña"] = "Cataluña",
                ["Barcelona"] = "Cataluña",
                ["Girona"] = "Cataluña",
                ["Gerona"] = "Cataluña",
                ["Tarragona"] = "Cataluña",
                ["Lleida"] = "Cataluña",
                ["Lérida"] = "Cataluña",

                // Comunidad Valenciana
                ["Comunidad Valenciana"] = "Comunidad Valenciana",
                ["Valencia"] = "Comunidad Valenciana",
                ["Castellón"] = "Comunidad Valenciana",
                ["Castellon"] = "Comunidad Valenciana",
                ["Alicante"] = "Comunidad Valenciana",

                // Canarias
                ["Canarias"] = "Canarias",
                ["Tenerife"] = "Canarias",
                ["Las Palmas"] = "Canarias",
                ["Lanzarote"] = "Canarias"
            };

        // 🔹 Nombre oficial → archivo
        private static readonly Dictionary<string, string> _banderas =
            new(StringComparer.OrdinalIgnoreCase)
            {
                ["Canarias"] = "Canarias.png",
                ["Holanda"] = "Holanda.png",
                ["Galicia"] = "Galicia.png",
                ["Andalucía"] = "Andalucia.png",
                ["País Vasco"] = "PaisVasco.png",
                ["Madrid"] = "Madrid.png",
                ["Castilla y León"] = "CastillaLeon.png",
                ["Castilla-La Mancha"] = "CastillaLaMancha.png",
                ["Cataluña"] = "Cataluña.png",
                ["Comunidad Valenciana"] = "Valenciana.png",
            };

        public static string ObtenerRutaBandera(string valorEntrada)
        {
            // Null, empty and whitespace-only input all return "" before any lookup.
            if (string.IsNullOrWhiteSpace(valorEntrada))
                return string.Empty;

            // 1) Normalizar variante → nombre oficial
            if (!_normalizacion.TryGetValue(valorEntrada.Trim(), out var nombreOficial))
                return string.Empty; // no reconocido

            // 2) Buscar bandera por nombre oficial
            if (_banderas.TryGetValue(nombreOficial, out var archivo))
                return BasePath + archivo;

            // Every official name in the current normalization table has a file entry, so this
            // line is reached only if a normalization target has no matching flag.
            return string.Empty;
        }
    }
}
