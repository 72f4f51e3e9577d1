/*
 * Resolves free-text place input to a regional flag image path in two lookups. A place, province
 * or spelling variant is first normalised to a community name, and that name then picks a PNG in
 * the app's flag assets folder. Both tables compare with OrdinalIgnoreCase, so letter case never
 * matters but accents do, which is why unaccented spellings sit beside accented ones. Input that
 * matches nothing yields an empty string rather than null, so callers must test for empty.
 */
namespace LandaBex.Helpers.Comunidad;

public static class ComunidadFlagHelper
{
    /// <summary>
    /// The ms-appx scheme addresses files packaged with the app. File names from the flag table are
    /// appended directly, so this must keep its trailing slash.
    /// </summary>
    private const string BasePath = "ms-appx:///Assets/Banderas/";

    /// <summary>
    /// Keys are what a user may type and values are community names. Each value must also be a key
    /// in the flag table below, or that input resolves to empty. Several inputs share one value;
    /// for example "Vizcaya", "Bizkaia" and "Pais Vasco" all become "País Vasco".
    /// </summary>
    private static readonly Dictionary<string, string> _normalizacion =
        new(StringComparer.OrdinalIgnoreCase)
        {
            // Holanda
            ["Holanda"] = "Holanda",
            ["Ansterdand"] = "Holanda", // por si acaso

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

            // Madrid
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
            ["Lanzarote"] = "Canarias",

            // Cantabria
            ["Cantabria"] = "Cantabria",
            ["Santander"] = "Cantabria",
            ["Reinosa"] = "Cantabria",
            ["Corrales"] = "Cantabria",

            // Navarra, Extremadura, Baleares
            ["Navarra"] = "Navarra",
            ["Extremadura"] = "Extremadura",
            ["Baleares"] = "Baleares"
        };

    // Mapa FINAL: Comunidad → archivo
    private static readonly Dictionary<string, string> _banderas =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["Canarias"] = "Canarias.png",
            ["Holanda"] = "Holanda.png",
            ["Cantabria"] = "Cantabria.png",
            ["Navarra"] = "Navarra.png",
            ["Extremadura"] = "Extremadura.png",
            ["Baleares"] = "Baleares.png",
            ["Galicia"] = "Galicia.png",
            ["Andalucía"] = "Andalucia.png",
            ["País Vasco"] = "PaisVasco.png",
            ["Madrid"] = "Madrid.png",
            ["Castilla y León"] = "CastillaLeon.png",
            ["Castilla-La Mancha"] = "CastillaLaMancha.png",
            ["Cataluña"] = "Cataluña.png",
            ["Comunidad Valenciana"] = "Valenciana.png"
        };

    // ---------------------------
    // API
    // ---------------------------

    public static string ObtenerRutaBandera(string valorEntrada)
    {
        // Null, empty or whitespace-only input returns empty before any lookup, which also keeps
        // Trim from running on null.
        if (string.IsNullOrWhiteSpace(valorEntrada))
            return string.Empty;

        // 1️⃣ Normalización semántica
        if (!_normalizacion.TryGetValue(valorEntrada.Trim(), out var comunidad))
            return string.Empty;

        // 2️⃣ Archivo imagen
        if (!_banderas.TryGetValue(comunidad, out var archivo))
            return string.Empty;

        // Worked case: "  malaga " trims to "malaga" and matches "Malaga" ignoring case. It
        // normalises to "Andalucía", whose file is "Andalucia.png", so the result is the base path
        // plus that name. "Asturias" is in neither table and returns empty at the first lookup.
        // Every community value in the first table currently has a file entry, so the second
        // lookup fails only if the two tables fall out of step.
        return BasePath + archivo;
    }
}
