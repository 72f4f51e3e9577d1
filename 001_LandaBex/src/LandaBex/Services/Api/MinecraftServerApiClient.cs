/*
 * Wraps every call this client makes to the hosting service's HTTP API in one class built on a
 * caller-supplied HttpClient. Server routes go through SendAsync, which appends a path to BaseUrl
 * and throws HttpRequestException carrying the body's error text on any non-success status;
 * SendAdminAsync first demands a non-blank Session.Token and sends it as a bearer token. Mod and
 * plugin catalogue routes go through SendDocumentAsync and SendAdminDocumentAsync, which resolve
 * paths one segment above BaseUrl and work with raw JSON. The two download methods stream a jar
 * into a temporary file in the client's mods folder, check its hash and only then move it into
 * place.
 */
using System.Net.Http.Json;
using System.Text.Json;

namespace LandaBex.Services.Api;

public sealed class MinecraftServerApiClient
{
    /// <summary>
    /// Server routes are appended after a slash. The catalogue and upload helpers drop everything
    /// after its last slash, so their paths sit beside the servers segment. The CurseForge download
    /// swaps that segment for curseforge.
    /// </summary>
    private const string BaseUrl = "https://minecraft-api.example:5001/api/minecraft/servers";
    private readonly HttpClient _http;
    /// <summary>
    /// Web defaults write camelCase names when the anonymous payloads below are serialized, so a
    /// member such as minimumMemoryMb is sent as written. The same options read every typed
    /// response.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web) { PropertyNameCaseInsensitive = true };

    public MinecraftServerApiClient(HttpClient http)
    {
        // Both settings change the HttpClient passed in. Any other code sharing that instance also
        // gets the 30-minute timeout and this default Authorization header.
        _http = http; _http.Timeout = TimeSpan.FromMinutes(30);
        _http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "YOUR_API_TOKEN");
    }

    /// <summary>
    /// SendAsync returns null for an empty or whitespace body, and the list getters turn that into
    /// an empty list rather than an error.
    /// </summary>
    public async Task<List<MinecraftVersionDto>> GetVersionsAsync(CancellationToken ct = default)
        => await SendAsync<List<MinecraftVersionDto>>(HttpMethod.Get, "versions/vanilla", null, ct) ?? [];
    public async Task<List<MinecraftVersionDto>> GetNeoForgeVersionsAsync(string minecraftVersion, CancellationToken ct = default)
        => await SendAsync<List<MinecraftVersionDto>>(HttpMethod.Get, "versions/neoforge?minecraftVersion=" + Uri.EscapeDataString(minecraftVersion), null, ct) ?? [];
    public async Task<List<MinecraftVersionDto>> GetPaperBuildsAsync(string minecraftVersion, CancellationToken ct = default)
        => await SendAsync<List<MinecraftVersionDto>>(HttpMethod.Get, "versions/paper?minecraftVersion=" + Uri.EscapeDataString(minecraftVersion), null, ct) ?? [];
    /// <summary>
    /// An empty relative path still gets a slash appended, so the list is requested from BaseUrl
    /// followed by a slash.
    /// </summary>
    public async Task<List<MinecraftServerDto>> GetServersAsync(CancellationToken ct = default)
        => await SendAsync<List<MinecraftServerDto>>(HttpMethod.Get, "", null, ct) ?? [];
    /// <summary>
    /// The type value is the only thing that tells the three create calls apart in the request: 0
    /// here, 1 for NeoForge and 2 for Paper. Only the latter two also send a distribution version.
    /// A blank response body becomes InvalidOperationException.
    /// </summary>
    public async Task<MinecraftServerDto> CreateVanillaAsync(string name, string version, int port, CancellationToken ct = default)
        => await SendAdminAsync<MinecraftServerDto>(HttpMethod.Post, "", new { name, type = 0, minecraftVersion = version, port }, ct) ?? throw new InvalidOperationException("ServerAPI no devolvió el servidor creado.");
    public async Task<MinecraftServerDto> CreateNeoForgeAsync(string name, string minecraftVersion, string neoForgeVersion, int port, CancellationToken ct = default)
        => await SendAdminAsync<MinecraftServerDto>(HttpMethod.Post, "", new { name, type = 1, minecraftVersion, distributionVersion = neoForgeVersion, port }, ct) ?? throw new InvalidOperationException("ServerAPI no devolvió el servidor NeoForge creado.");
    public async Task<MinecraftServerDto> CreatePaperAsync(string name, string minecraftVersion, string paperBuild, int port, CancellationToken ct = default)
        => await SendAdminAsync<MinecraftServerDto>(HttpMethod.Post, "", new { name, type = 2, minecraftVersion, distributionVersion = paperBuild, port }, ct) ?? throw new InvalidOperationException("ServerAPI no devolvió el servidor Paper creado.");
    /// <summary>
    /// The result is typed as object because it is discarded. The call fails only through the
    /// HttpRequestException raised for a non-success status, or the UnauthorizedAccessException
    /// raised before sending when no session token is set.
    /// </summary>
    public async Task InstallVanillaAsync(string name, string version, int minMemoryMb, int maxMemoryMb, CancellationToken ct = default)
        => await SendAdminAsync<object>(HttpMethod.Post, Uri.EscapeDataString(name) + "/install-vanilla", new { version, minimumMemoryMb = minMemoryMb, maximumMemoryMb = maxMemoryMb }, ct);
    public async Task InstallNeoForgeAsync(string name, string minecraftVersion, string neoForgeVersion, int minMemoryMb, int maxMemoryMb, CancellationToken ct = default)
        => await SendAdminAsync<object>(HttpMethod.Post, Uri.EscapeDataString(name) + "/install-neoforge", new { minecraftVersion, neoForgeVersion, minimumMemoryMb = minMemoryMb, maximumMemoryMb = maxMemoryMb }, ct);
    public async Task InstallPaperAsync(string name, string minecraftVersion, string paperBuild, int minMemoryMb, int maxMemoryMb, CancellationToken ct = default)
        => await SendAdminAsync<object>(HttpMethod.Post, Uri.EscapeDataString(name) + "/install-paper", new { minecraftVersion, paperBuild, minimumMemoryMb = minMemoryMb, maximumMemoryMb = maxMemoryMb }, ct);
    public async Task<MinecraftInstallStatusDto> GetStatusAsync(string name, CancellationToken ct = default)
        => await SendAsync<MinecraftInstallStatusDto>(HttpMethod.Get, Uri.EscapeDataString(name) + "/status", null, ct) ?? throw new InvalidOperationException("ServerAPI no devolvió el estado de instalación.");
    public async Task<MinecraftServerDto> GetServerAsync(string name, CancellationToken ct = default)
        => await SendAsync<MinecraftServerDto>(HttpMethod.Get, Uri.EscapeDataString(name), null, ct) ?? throw new InvalidOperationException("ServerAPI no devolvió la información del servidor.");
    /// <summary>
    /// This always sends accepted = true, and the returned server is discarded.
    /// </summary>
    public async Task AcceptEulaAsync(string name, CancellationToken ct = default)
        => await SendAdminAsync<MinecraftServerDto>(HttpMethod.Post, Uri.EscapeDataString(name) + "/eula", new { accepted = true }, ct);
    /// <summary>
    /// Unlike StopAsync, this goes through SendAsync without a session token, so only the client's
    /// default Authorization header is sent. The empty object still produces a JSON body.
    /// </summary>
    public async Task<MinecraftServerDto> StartAsync(string name, CancellationToken ct = default)
        => await SendAsync<MinecraftServerDto>(HttpMethod.Post, Uri.EscapeDataString(name) + "/start", new { }, ct) ?? throw new InvalidOperationException("ServerAPI no devolvió el servidor iniciado.");
    public async Task<MinecraftServerDto> StopAsync(string name, CancellationToken ct = default)
        => await SendAdminAsync<MinecraftServerDto>(HttpMethod.Post, Uri.EscapeDataString(name) + "/stop", new { }, ct) ?? throw new InvalidOperationException("ServerAPI no devolvió el servidor detenido.");
    public async Task<JsonDocument> SearchCurseForgeNeoForgeModsAsync(string minecraftVersion, string query, int index = 0, int sortField = 6, CancellationToken ct = default)
    {
        // Pages are a fixed 20 items, and index is passed through unchanged. A blank query is left
        // out entirely; otherwise it is trimmed first, so "  stone " is sent as query=stone.
        string path = $"curseforge/mods/search?minecraftVersion={Uri.EscapeDataString(minecraftVersion)}&index={index}&pageSize=20&sortField={sortField}" +
            (string.IsNullOrWhiteSpace(query) ? string.Empty : "&query=" + Uri.EscapeDataString(query.Trim()));
        return await SendDocumentAsync(HttpMethod.Get, path, null, ct);
    }
    /// <summary>
    /// The caller owns the returned JsonDocument and should dispose it so its pooled buffers are
    /// given back.
    /// </summary>
    public Task<JsonDocument> SearchHangarPaperPluginsAsync(string query, string sort = "downloads", CancellationToken ct = default)
        => SendDocumentAsync(HttpMethod.Get, $"hangar/projects?sort={Uri.EscapeDataString(sort)}{(string.IsNullOrWhiteSpace(query) ? "" : "&query=" + Uri.EscapeDataString(query.Trim()))}", null, ct);
    public Task<JsonDocument> GetHangarPaperPluginVersionsAsync(string owner, string slug, string minecraftVersion, CancellationToken ct = default)
        => SendDocumentAsync(HttpMethod.Get, $"hangar/projects/{Uri.EscapeDataString(owner)}/{Uri.EscapeDataString(slug)}/versions?minecraftVersion={Uri.EscapeDataString(minecraftVersion)}", null, ct);
    public Task<JsonDocument> GetPaperPluginsAsync(string serverName, CancellationToken ct = default)
        => SendDocumentAsync(HttpMethod.Get, $"hangar/servers/{Uri.EscapeDataString(serverName)}/plugins", null, ct);
    /// <summary>
    /// Owner, slug and version are each escaped as separate path segments. The response body is
    /// read but not returned.
    /// </summary>
    public Task InstallHangarPaperPluginAsync(string serverName, string owner, string slug, string version, CancellationToken ct = default)
        => SendAdminDocumentAsync(HttpMethod.Post, $"hangar/servers/{Uri.EscapeDataString(serverName)}/plugins/{Uri.EscapeDataString(owner)}/{Uri.EscapeDataString(slug)}/{Uri.EscapeDataString(version)}", null, ct);
    public Task DeletePaperPluginAsync(string serverName, string fileName, CancellationToken ct = default)
        => SendAdminDocumentAsync(HttpMethod.Delete, $"hangar/servers/{Uri.EscapeDataString(serverName)}/plugins/{Uri.EscapeDataString(fileName)}", null, ct);
    public async Task<string> UploadPaperPluginArchiveAsync(string serverName, string filePath, CancellationToken ct = default)
    {
        // The session token is checked before the file is opened, so a logged-out caller gets
        // UnauthorizedAccessException even when filePath does not exist.
        string token = WinIU3_Dalletro_Launcher.Services.Info.Session.Token;
        if (string.IsNullOrWhiteSpace(token)) throw new UnauthorizedAccessException("Inicia sesión como administrador para subir plugins.");
        // The stream is declared first so it is disposed last, after the multipart content that
        // reads from it. The part is named file and carries only the file name, without its
        // directory.
        await using FileStream stream = File.OpenRead(filePath);
        using MultipartFormDataContent multipart = new();
        using StreamContent fileContent = new(stream);
        fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
        multipart.Add(fileContent, "file", Path.GetFileName(filePath));
        using HttpRequestMessage request = new(HttpMethod.Post, BaseUrl[..(BaseUrl.LastIndexOf('/') + 1)] + "hangar/servers/" + Uri.EscapeDataString(serverName) + "/plugins/upload") { Content = multipart };
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        using HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
        string content = await response.Content.ReadAsStringAsync(ct);
        if (!response.IsSuccessStatusCode)
        {
            string message;
            // This uses the same error-member fallback as SendAsync.
            try
            {
                using JsonDocument json = JsonDocument.Parse(content);
                message = json.RootElement.TryGetProperty("error", out JsonElement error)
                    ? error.GetString() ?? content : content;
            }
            catch { message = content; }
            throw new HttpRequestException($"ServerAPI respondió {(int)response.StatusCode}: {message}", null, response.StatusCode);
        }
        // On success the raw body is returned as text without being parsed.
        return content;
    }
    /// <summary>
    /// Plugin install and delete use this helper. It requires the session token like SendAdminAsync
    /// but resolves paths beside BaseUrl. On failure it puts the whole raw body into the message
    /// instead of extracting an error member.
    /// </summary>
    private async Task SendAdminDocumentAsync(HttpMethod method, string relativePath, object? payload, CancellationToken ct)
    {
        string token = WinIU3_Dalletro_Launcher.Services.Info.Session.Token;
        if (string.IsNullOrWhiteSpace(token)) throw new UnauthorizedAccessException("Inicia sesión como administrador para modificar plugins.");
        using HttpRequestMessage request = new(method, BaseUrl[..(BaseUrl.LastIndexOf('/') + 1)] + relativePath);
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        if (payload is not null) request.Content = JsonContent.Create(payload, options: JsonOptions);
        using HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
        string content = await response.Content.ReadAsStringAsync(ct);
        if (!response.IsSuccessStatusCode) throw new HttpRequestException($"ServerAPI respondió {(int)response.StatusCode}: {content}", null, response.StatusCode);
    }
    public async Task<JsonDocument> GetCurseForgeNeoForgeFilesAsync(int modId, string minecraftVersion, CancellationToken ct = default)
        => await SendDocumentAsync(HttpMethod.Get, $"curseforge/mods/{modId}/files?minecraftVersion={Uri.EscapeDataString(minecraftVersion)}", null, ct);
    public async Task InstallCurseForgeModOnServerAsync(string serverName, int modId, long fileId, CancellationToken ct = default)
        => await SendAdminAsync<object>(HttpMethod.Post, Uri.EscapeDataString(serverName) + "/mods/install", new { modId, fileId }, ct);
    public async Task<List<ServerModFileDto>> GetServerModsAsync(string serverName, CancellationToken ct = default)
        => await SendAsync<List<ServerModFileDto>>(HttpMethod.Get, Uri.EscapeDataString(serverName) + "/mods", null, ct) ?? [];
    public async Task<List<RemovedServerModDto>> GetRemovedServerModsAsync(string serverName, CancellationToken ct = default)
        => await SendAsync<List<RemovedServerModDto>>(HttpMethod.Get, Uri.EscapeDataString(serverName) + "/mods/removed", null, ct) ?? [];
    public async Task DeleteServerModAsync(string serverName, string fileName, bool includeDependants = false, CancellationToken ct = default)
    {
        // Only a bare jar name is accepted, and both checks run before any request. "old/x.jar"
        // fails because GetFileName returns "x.jar", and "x.zip" fails the extension check.
        if (string.IsNullOrWhiteSpace(fileName) || fileName != Path.GetFileName(fileName) || !fileName.EndsWith(".jar", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("El nombre del mod no es válido.");
        // bool.ToString gives "True" or "False", so it is lowered to send true or false.
        await SendAdminAsync<object>(HttpMethod.Delete, $"{Uri.EscapeDataString(serverName)}/mods/{Uri.EscapeDataString(fileName)}?includeDependants={includeDependants.ToString().ToLowerInvariant()}", null, ct);
    }
    /// <summary>
    /// The file name is escaped here but not checked, unlike in DeleteServerModAsync.
    /// </summary>
    public async Task<List<ServerModRemovalItemDto>> GetServerModRemovalPlanAsync(string serverName, string fileName, CancellationToken ct = default)
        => await SendAsync<List<ServerModRemovalItemDto>>(HttpMethod.Get, Uri.EscapeDataString(serverName) + "/mods/" + Uri.EscapeDataString(fileName) + "/removal-plan", null, ct) ?? [];

    public async Task<string> DownloadServerModToClientAsync(string serverName, ServerModFileDto mod, string clientDirectory, CancellationToken ct = default)
    {
        // The name comes from the server's list, so it gets the same bare-jar check as a delete
        // before it is used in a URL or a local path.
        if (string.IsNullOrWhiteSpace(mod.FileName) || mod.FileName != Path.GetFileName(mod.FileName) || !mod.FileName.EndsWith(".jar", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("ServerAPI devolvió un nombre de mod no válido.");
        // BaseUrl is used unchanged, so this request goes to the server's own mods route.
        string uri = $"{BaseUrl}/{Uri.EscapeDataString(serverName)}/mods/{Uri.EscapeDataString(mod.FileName)}/content";
        using HttpRequestMessage request = new(HttpMethod.Get, uri);
        using HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
        if (!response.IsSuccessStatusCode)
        {
            string detail = await response.Content.ReadAsStringAsync(ct);
            throw new HttpRequestException($"ServerAPI respondió {(int)response.StatusCode}: {detail}", null, response.StatusCode);
        }
        string modsDirectory = Path.GetFullPath(Path.Combine(clientDirectory, "mods"));
        Directory.CreateDirectory(modsDirectory);
        string destination = Path.GetFullPath(Path.Combine(modsDirectory, mod.FileName));
        // Adding the separator makes a sibling such as a folder named mods-old fail the prefix
        // test. Together with the bare-name check, this keeps the file directly inside mods.
        if (!destination.StartsWith(modsDirectory + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("La ruta del mod no es válida.");

        if (File.Exists(destination))
        {
            await using FileStream existing = File.OpenRead(destination);
            // ToHexString yields upper-case hex, hence the case-insensitive comparison. A null or
            // different Sha256 never matches, so the jar is fetched again and replaced.
            string existingHash = Convert.ToHexString(await System.Security.Cryptography.SHA256.HashDataAsync(existing, ct));
            if (existingHash.Equals(mod.Sha256, StringComparison.OrdinalIgnoreCase))
                return mod.FileName;
        }

        // A dot-prefixed random name in the same folder keeps the later File.Move on one volume.
        // CreateNew fails rather than overwrite a clashing file.
        string temporaryPath = Path.Combine(modsDirectory, $".{Guid.NewGuid():N}.download");
        try
        {
            await using (Stream input = await response.Content.ReadAsStreamAsync(ct))
            await using (FileStream output = new(temporaryPath, FileMode.CreateNew, FileAccess.Write, FileShare.None, 65536, true))
                await input.CopyToAsync(output, ct);

            // The hash is checked on the finished temporary file. A mismatch throws, the finally
            // block deletes the file, and any existing jar stays untouched. With a null Sha256
            // this always throws.
            await using (FileStream verify = File.OpenRead(temporaryPath))
            {
                string actualSha256 = Convert.ToHexString(await System.Security.Cryptography.SHA256.HashDataAsync(verify, ct));
                if (!actualSha256.Equals(mod.Sha256, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException($"La verificación SHA-256 falló para {mod.FileName}.");
            }

            if (File.Exists(destination))
            {
                // The old jar is renamed aside first so that a failed move can put it back. The
                // timestamp and GUID keep backup names unique, and the backup is not removed after
                // a successful replace.
                string backupPath = $"{destination}.backup-{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}";
                File.Move(destination, backupPath);
                try { File.Move(temporaryPath, destination); }
                catch { File.Move(backupPath, destination); throw; }
            }
            else File.Move(temporaryPath, destination);
            return mod.FileName;
        }
        finally
        {
            // This runs on success too, but by then the temporary file has been moved and no
            // longer exists.
            if (File.Exists(temporaryPath)) File.Delete(temporaryPath);
        }
    }
    public async Task<string> DownloadCurseForgeModToClientAsync(int modId, long fileId, string minecraftVersion, string clientDirectory, string? expectedSha1 = null, CancellationToken ct = default)
    {
        // Replace swaps every ordinal occurrence of /servers, turning the server route into the
        // sibling curseforge route.
        string uri = $"{BaseUrl.Replace("/servers", "/curseforge", StringComparison.Ordinal)}/mods/{modId}/files/{fileId}/content?minecraftVersion={Uri.EscapeDataString(minecraftVersion)}";
        using HttpRequestMessage request = new(HttpMethod.Get, uri);
        using HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
        if (!response.IsSuccessStatusCode)
        {
            string detail = await response.Content.ReadAsStringAsync(ct);
            throw new HttpRequestException($"ServerAPI respondió {(int)response.StatusCode}: {detail}", null, response.StatusCode);
        }
        // FileNameStar, the encoded form of the Content-Disposition name, is preferred. Quotes are
        // trimmed and GetFileName drops any directory, so "\"../x.jar\"" becomes "x.jar". A
        // missing header yields null, which fails the check below.
        string? fileName = response.Content.Headers.ContentDisposition?.FileNameStar ?? response.Content.Headers.ContentDisposition?.FileName;
        fileName = Path.GetFileName(fileName?.Trim('"'));
        if (string.IsNullOrWhiteSpace(fileName) || !fileName.EndsWith(".jar", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("ServerAPI no devolvió un archivo JAR válido.");

        string modsDirectory = Path.Combine(clientDirectory, "mods");
        Directory.CreateDirectory(modsDirectory);
        string destination = Path.GetFullPath(Path.Combine(modsDirectory, fileName));
        // The full path of mods ending in a separator is the only accepted prefix, as in the
        // server download.
        string allowedDirectory = Path.GetFullPath(modsDirectory) + Path.DirectorySeparatorChar;
        if (!destination.StartsWith(allowedDirectory, StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("El nombre de archivo devuelto no es válido.");

        // An existing jar is never overwritten. It is accepted only when expectedSha1 is given and
        // matches; otherwise IOException is thrown, including when no hash was supplied.
        if (File.Exists(destination))
        {
            if (!string.IsNullOrWhiteSpace(expectedSha1))
            {
                await using FileStream existing = File.OpenRead(destination);
                string existingHash = Convert.ToHexString(await System.Security.Cryptography.SHA1.HashDataAsync(existing, ct));
                if (existingHash.Equals(expectedSha1, StringComparison.OrdinalIgnoreCase))
                    return fileName;
            }
            throw new IOException($"Ya existe {fileName} en la carpeta mods del cliente con contenido distinto.");
        }

        // The temporary file sits beside the destination with a random suffix, so the final move
        // stays within one folder.
        string temporaryPath = destination + $".{Guid.NewGuid():N}.download";
        try
        {
            await using (Stream input = await response.Content.ReadAsStreamAsync(ct))
            await using (FileStream output = new(temporaryPath, FileMode.CreateNew, FileAccess.Write, FileShare.None, 65536, true))
                await input.CopyToAsync(output, ct);

            // Without expectedSha1, the download is moved into place unverified.
            if (!string.IsNullOrWhiteSpace(expectedSha1))
            {
                await using FileStream downloaded = File.OpenRead(temporaryPath);
                string actualHash = Convert.ToHexString(await System.Security.Cryptography.SHA1.HashDataAsync(downloaded, ct));
                if (!actualHash.Equals(expectedSha1, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException($"La verificación SHA-1 falló para {fileName}.");
            }

            // File.Move without overwrite throws if a jar with this name appeared after the
            // existence check. The finally block then removes the temporary file.
            File.Move(temporaryPath, destination);
            return fileName;
        }
        finally
        {
            if (File.Exists(temporaryPath)) File.Delete(temporaryPath);
        }
    }
    /// <summary>
    /// This shares the error-message fallback of SendAsync, but it resolves relativePath one
    /// segment above BaseUrl and returns the body as a JsonDocument.
    /// </summary>
    private async Task<JsonDocument> SendDocumentAsync(HttpMethod method, string relativePath, object? payload, CancellationToken ct)
    {
        using HttpRequestMessage request = new(method, BaseUrl[..(BaseUrl.LastIndexOf('/') + 1)] + relativePath);
        if (payload is not null) request.Content = JsonContent.Create(payload, options: JsonOptions);
        using HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
        string content = await response.Content.ReadAsStringAsync(ct);
        if (!response.IsSuccessStatusCode)
        {
            string message;
            try
            {
                using JsonDocument json = JsonDocument.Parse(content);
                message = json.RootElement.TryGetProperty("error", out JsonElement error)
                    ? error.GetString() ?? content : content;
            }
            catch { message = content; }
            throw new HttpRequestException($"ServerAPI respondió {(int)response.StatusCode}: {message}", null, response.StatusCode);
        }
        // La respuesta se mantiene en memoria tras cerrar HttpResponseMessage; así el documento devuelto sigue siendo usable.
        return JsonDocument.Parse(content);
    }
    /// <summary>
    /// Deleting requires the session token, and the path is just the escaped server name.
    /// </summary>
    public async Task DeleteAsync(string name, CancellationToken ct = default) => await SendAdminAsync<object>(HttpMethod.Delete, Uri.EscapeDataString(name), null, ct);
    /// <summary>
    /// The method is not async, so the missing-token exception is thrown by the call itself rather
    /// than stored in a returned task. The async wrappers that await it still surface it through
    /// their own tasks.
    /// </summary>
    private Task<T?> SendAdminAsync<T>(HttpMethod method, string relativePath, object? payload, CancellationToken ct)
    {
        string token = WinIU3_Dalletro_Launcher.Services.Info.Session.Token;
        if (string.IsNullOrWhiteSpace(token)) throw new UnauthorizedAccessException("Inicia sesión con una cuenta administradora para realizar esta acción.");
        return SendAsync<T>(method, relativePath, payload, ct, token);
    }
    /// <summary>
    /// Only SendAdminAsync sets bearerToken; other calls rely on the HttpClient's default header.
    /// </summary>
    private async Task<T?> SendAsync<T>(HttpMethod method, string relativePath, object? payload, CancellationToken ct, string? bearerToken = null)
    {
        using HttpRequestMessage request = new(method, BaseUrl + "/" + relativePath);
        if (!string.IsNullOrWhiteSpace(bearerToken)) request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", bearerToken);
        if (payload is not null) request.Content = JsonContent.Create(payload, options: JsonOptions);
        using HttpResponseMessage response = await _http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
        string content = await response.Content.ReadAsStringAsync(ct);
        if (!response.IsSuccessStatusCode)
        {
            // The string error member of a JSON body is preferred. A non-JSON body, a non-object
            // root or a non-string error throws inside the try and falls back to the raw text, as
            // does a JSON null error.
            string message; try { using JsonDocument json = JsonDocument.Parse(content); message = json.RootElement.TryGetProperty("error", out JsonElement error) ? error.GetString() ?? content : content; } catch { message = content; }
            throw new HttpRequestException($"ServerAPI respondió {(int)response.StatusCode}: {message}", null, response.StatusCode);
        }
        // A blank body returns default, which is null for the reference types used here, so
        // callers choose between an empty list and throwing. A body holding JSON null also yields
        // null.
        return string.IsNullOrWhiteSpace(content) ? default : JsonSerializer.Deserialize<T>(content, JsonOptions);
    }
}
