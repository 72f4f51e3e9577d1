/*
 * Wraps HTTP calls to a remote game-server API for characters, accounts and gold. Each method
 * builds its endpoint URL, sends it through one HttpClient whose Authorization header is set once
 * in the constructor, and turns the reply into a DTO list, string, flag or null. The character
 * listing unwraps a JSON object holding XML, whose result text is a pipe-separated table that is
 * parsed row by row into CharacterDto. The account check, the gold read and write, and the
 * character listing catch exceptions and return empty, false or null; rename, revive, teleport,
 * level-up and account creation throw on a non-success status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;                 // para JsonSerializer, JsonDocument, WriteIndented
using System.Threading;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Domain.Entities;
// para parsear XML de los comandos Trinity
using System.Xml.Linq;

namespace LandaBex.Services.Api
{
    public class MangosApiClient
    {
        /// <summary>
        /// Created and owned by this instance; every request method sends through it, so the
        /// default Authorization header set in the constructor goes with each call.
        /// </summary>
        private readonly HttpClient _httpClient;

        public MangosApiClient()
        {
            _httpClient = new HttpClient();
            // Clearing before adding leaves exactly one Authorization entry among the default
            // headers.
            _httpClient.DefaultRequestHeaders.Clear();
            _httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer <API_TOKEN>");

        }

        /// <summary>
        /// Never returns null: blank input, a non-success status, an empty body, a missing response
        /// key, empty result text or any exception all give an empty list.
        /// </summary>
        public async Task<List<CharacterDto>> ObtenerPersonajesCuentaAsync(string accountName, CancellationToken ct = default)
        {
            if (string.IsNullOrWhiteSpace(accountName))
                return new List<CharacterDto>();

            try
            {
                // EscapeDataString keeps names containing spaces or slashes inside a single path
                // segment.
                var url = $"https://launcher-api.example:5001/api/mangos/characters/{Uri.EscapeDataString(accountName)}";

                using var resp = await _httpClient.GetAsync(url, ct);
                if (!resp.IsSuccessStatusCode)
                    return new List<CharacterDto>();

                var content = await resp.Content.ReadAsStringAsync(ct);
                if (string.IsNullOrWhiteSpace(content))
                    return new List<CharacterDto>();

                // 1Parsear el wrapper JSON {"response": "<?xml ...>"}
                var wrapper = JsonSerializer.Deserialize<Dictionary<string, string>>(content);
                // Deserializing into Dictionary<string,string> needs every top-level value to be a
                // JSON string; a number or object there throws and the catch returns an empty
                // list.
                if (wrapper == null || !wrapper.TryGetValue("response", out var xml))
                    return new List<CharacterDto>();

                // 2 Extraer el result del XML
                var xdoc = XDocument.Parse(xml);
                // Matching on LocalName finds the result element whatever XML namespace it
                // carries, and only the first match is used.
                var resultElem = xdoc.Descendants().FirstOrDefault(e => e.Name.LocalName == "result");
                var resultText = resultElem?.Value ?? "";
                if (string.IsNullOrWhiteSpace(resultText))
                    return new List<CharacterDto>();

                // 3 Parsear líneas separadas por '|'
                var lines = resultText
                    .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(l => l.StartsWith("|"))
                    .ToList();

                var lista = new List<CharacterDto>();
                // Empty cells are dropped after trimming, so a blank column shifts later values
                // left. Example: the row "| 42 | Foo | Human | Warrior | 60 |" becomes
                // ["42","Foo","Human","Warrior","60"].
                foreach (var line in lines)
                {
                    // dividir por | y limpiar
                    var parts = line.Split('|')
                                    .Select(p => p.Trim())
                                    .Where(p => !string.IsNullOrEmpty(p))
                                    .ToArray();

                    // Esperado: [GUID, Name, Race, Class, Level,]
                    if (parts.Length < 5) continue;
                    // The header row is recognised only when its first cell is exactly GUID; any
                    // other non-numeric first cell is rejected by the parse below.
                    if (parts[0] == "GUID") continue; // cabecera

                    if (!ulong.TryParse(parts[0], out ulong guid))
                        continue;

                    var name = parts[1];
                    var race = parts[2];
                    var cls = parts[3];
                    // An unparsable level becomes 0 and the row is still kept.
                    var level = int.TryParse(parts[4], out var lv) ? lv : 0;

                    // Por ahora no consultamos oro por personaje, usamos placeholder
                    var oro = "0 Gold";

                    // Gold is always the fixed text "0 Gold" here; ObtenerDineroPersonajeAsync
                    // fetches a character's gold separately by GUID.
                    lista.Add(new CharacterDto(guid, name, race, cls, level, oro));
                }

                return lista;
            }
            catch (Exception ex)
            {
                // Errors only reach the console, so callers cannot tell a failure from an account
                // with no characters.
                Console.WriteLine("[ERROR] ObtenerPersonajesCuentaAsync: " + ex.Message);
                return new List<CharacterDto>();
            }
        }

        /// <summary>
        /// Posts {characterName} and returns the raw response body. A non-success status makes
        /// EnsureSuccessStatusCode throw HttpRequestException, and nothing here catches it.
        /// </summary>
        public async Task<string> CambiarNombreAsync(string characterName, CancellationToken ct = default)
        {
            var url = $"https://launcher-api.example:5001/api/mangos/rename";
            using var resp = await _httpClient.PostAsJsonAsync(url, new { characterName }, ct);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsStringAsync(ct);
        }

        /// <summary>
        /// Same request shape and error behaviour as CambiarNombreAsync, on the revive route.
        /// </summary>
        public async Task<string> RevivirAsync(string characterName, CancellationToken ct = default)
        {
            var url = $"https://launcher-api.example:5001/api/mangos/revive";
            using var resp = await _httpClient.PostAsJsonAsync(url, new { characterName }, ct);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsStringAsync(ct);
        }

        /// <summary>
        /// Sends the name and destino together as one JSON body; failures throw, as in
        /// CambiarNombreAsync.
        /// </summary>
        public async Task<string> TeletransportarAsync(string characterName, string destino, CancellationToken ct = default)
        {
            var url = $"https://launcher-api.example:5001/api/mangos/teleport";
            using var resp = await _httpClient.PostAsJsonAsync(url, new { characterName, destino }, ct);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsStringAsync(ct);
        }

        public async Task<string> SubirNivelAsync(string characterName, int level, CancellationToken ct = default)
        {
            var url = $"https://launcher-api.example:5001/api/mangos/levelup";
            // The level goes as a JSON number beside the name, with no range check on this side.
            using var resp = await _httpClient.PostAsJsonAsync(url, new { characterName, level }, ct);
            resp.EnsureSuccessStatusCode();
            return await resp.Content.ReadAsStringAsync(ct);
        }

        /// <summary>
        /// Sends the chosen name and password with gmLevel fixed at 0 and expansion at 1, returns
        /// the raw body, and throws on a non-success status.
        /// </summary>
        public async Task<string> CrearCuentaMangos(string gametag, string pass,CancellationToken ct = default)
        {
                var url = "https://launcher-api.example:5001/api/Mangos/account";

                using var resp = await _httpClient.PostAsJsonAsync(
                    url,
                    new
                    {
                        accountName = gametag,
                        password = pass,
                        gmLevel = 0,
                        expansion = 1
                    },
                    ct
                );

                resp.EnsureSuccessStatusCode();
                return await resp.Content.ReadAsStringAsync(ct);
            }

        /// <summary>
        /// Returns true only when the call succeeds and the body is JSON with a boolean exists
        /// property. A missing property or a non-boolean value throws inside the try, so false also
        /// covers network and format errors.
        /// </summary>
        public async Task<bool> ComprobarCuentaAsync(string accountName, CancellationToken ct = default)
        {
            if (string.IsNullOrWhiteSpace(accountName))
                return false;

            try
            {
                var url = $"https://launcher-api.example:5001/api/mangos/account/exists/{Uri.EscapeDataString(accountName)}";

                // ConfigureAwait(false) lets the continuation run off the caller's context, so
                // code after these awaits must not touch UI objects.
                using var resp = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode)
                    return false;

                var content = await resp.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(content))
                    return false;

                using var doc = JsonDocument.Parse(content);
                var exists = doc.RootElement.GetProperty("exists").GetBoolean();
                return exists;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[ERROR] ComprobarCuentaAsync: " + ex.Message);
                return false;
            }
        }
    

    /// <summary>
    /// Returns null for GUID 0, a failed call, an empty body, a missing gold property or any
    /// exception; otherwise it returns the server's text unchanged.
    /// </summary>
    public async Task<string?> ObtenerDineroPersonajeAsync(uint guid, CancellationToken ct = default)
        {
            if (guid == 0) return null;
            try
            {
                var url = $"https://launcher-api.example:5001/api/mangos/character/gold/{guid}";

                using var resp = await _httpClient.GetAsync(url, ct).ConfigureAwait(false);
                if (!resp.IsSuccessStatusCode)
                    return null;

                var content = await resp.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(content))
                    return null;

                using var doc = JsonDocument.Parse(content);
                // If gold is present but is not a JSON string, GetString throws and the catch
                // returns null; a JSON null yields null directly.
                if (!doc.RootElement.TryGetProperty("gold", out var goldElement))
                    return null;

                // Siempre devolver el valor que venga del servidor
                string? gold = goldElement.GetString();
                return gold;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[ERROR] ObtenerDineroPersonajeAsync: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Only the status code matters: the body is ignored, success gives true, and any exception
        /// gives false.
        /// </summary>
        public async Task<bool> ActualizarOroAsync(int guid, int gold, CancellationToken ct = default)
        {
            try
            {
                var url = "https://launcher-api.example:5001/api/mangos/character/gold";
                var body = new { guid, gold };

                // Property names follow the anonymous type, so the body is {"guid":…,"gold":…} in
                // lower case.
                var json = JsonSerializer.Serialize(body);
                using var content = new StringContent(json, Encoding.UTF8, "application/json");

                using var resp = await _httpClient.PostAsync(url, content, ct).ConfigureAwait(false);
                return resp.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[ERROR] ActualizarOroAsync: " + ex.Message);
                return false;
            }
        }
    }
}
