/*
 * Tests MinecraftServerApiClient and ServerModSyncService against HandlerGrabador, a recording
 * handler whose lambda picks the response for each request. Session.Token is static and is
 * required for admin calls, so Dispose clears it together with each test's temporary folder. The
 * tests check how URLs and bodies are built, how API errors become exceptions, which local checks
 * run before any request is sent, and how a client mods folder is brought in line with a server's
 * mod list.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using LandaBex.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;
using Xunit;
using static LandaBex.Tests.HandlerGrabador;

namespace LandaBex.Tests;

public class MinecraftServerApiClientTests : IDisposable
{
    /// <summary>
    /// xUnit builds one instance per test, so every test gets its own fresh temporary folder.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("mc-tests").FullName;

    public void Dispose()
    {
        Session.Token = null;
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Returns raw bytes, optionally with an attachment Content-Disposition. The file name is set
    /// as given, so a test can send a quoted name that contains path segments.
    /// </summary>
    private static HttpResponseMessage Jar(byte[] bytes, string fileName = null)
    {
        var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(bytes) };
        if (fileName is not null) response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = fileName };
        return response;
    }

    /// <summary>
    /// Uppercase hex SHA-256, used to build the hashes the fake server reports.
    /// </summary>
    private static string Sha256(byte[] bytes) => Convert.ToHexString(SHA256.HashData(bytes));

    [Fact]
    public async Task GetServerModsAsync_ReadsTheServersModListAndReportsApiErrors()
    {
        var handler = new HandlerGrabador(r => r.RequestUri!.AbsolutePath.EndsWith("/mods")
            ? Json("""[{"fileName":"jei.jar","displayName":"JEI","modId":"238222","length":2048,"sha256":"abc"}]""")
            : Json("""{"error":"El servidor no existe."}""", HttpStatusCode.NotFound));
        var api = new MinecraftServerApiClient(new HttpClient(handler));

        var mods = await api.GetServerModsAsync("Mi server");

        // A server name containing a space is percent-encoded in the path.
        Assert.Equal("https://minecraft-api.example:5001/api/minecraft/servers/Mi%20server/mods", handler.Peticiones[0].Peticion.RequestUri!.AbsoluteUri);
        var mod = Assert.Single(mods);
        Assert.Equal(("jei.jar", "JEI", "238222", 2048L, "abc"), (mod.FileName, mod.DisplayName, mod.ModId, mod.Length, mod.Sha256));
        var error = await Assert.ThrowsAsync<HttpRequestException>(() => api.GetServerAsync("otro"));
        // A failed call throws HttpRequestException whose message joins the status code and the
        // error field from the JSON body.
        Assert.Equal("ServerAPI respondió 404: El servidor no existe.", error.Message);
    }

    [Fact]
    public async Task AdminCalls_NeedASessionTokenAndSendItAsBearer()
    {
        var handler = new HandlerGrabador(r => r.RequestUri!.AbsolutePath.EndsWith("/removal-plan")
            ? Json("""[{"fileName":"addon.jar","displayName":"Addon"}]""")
            : Json(""));
        var api = new MinecraftServerApiClient(new HttpClient(handler));

        // Without a token the call throws UnauthorizedAccessException. With a token, a name
        // containing ../ throws InvalidDataException. Neither reaches the handler.
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => api.DeleteServerModAsync("s", "jei.jar"));
        Session.Token = "token-admin";
        await Assert.ThrowsAsync<InvalidDataException>(() => api.DeleteServerModAsync("s", "../jei.jar"));
        Assert.Empty(handler.Peticiones);

        var plan = await api.GetServerModRemovalPlanAsync("s", "jei.jar");
        await api.DeleteServerModAsync("s", "jei.jar", includeDependants: true);

        Assert.Equal("Addon", Assert.Single(plan).DisplayName);
        // Index 1 is the delete, because index 0 was the removal plan request.
        var (delete, _) = handler.Peticiones[1];
        Assert.Equal(HttpMethod.Delete, delete.Method);
        // includeDependants travels in the query, and the session token is sent as the Bearer
        // parameter.
        Assert.Equal("/api/minecraft/servers/s/mods/jei.jar?includeDependants=true", delete.RequestUri!.PathAndQuery);
        Assert.Equal("token-admin", delete.Headers.Authorization!.Parameter);
    }

    [Fact]
    public async Task CreateNeoForgeAsync_PostsTypeAndDistributionVersion()
    {
        Session.Token = "t";
        var handler = new HandlerGrabador(_ => Json("""{"name":"s","type":"NeoForge","minecraftVersion":"1.21.1","status":"Installing","runtimeState":"Stopped","runtimeProcessId":null}"""));
        var api = new MinecraftServerApiClient(new HttpClient(handler));

        var server = await api.CreateNeoForgeAsync("s", "1.21.1", "21.1.77", 25565);

        // The request sends the server type as the number 1, while the reply is read back with the
        // type as the string NeoForge and a null process id.
        Assert.Equal("""{"name":"s","type":1,"minecraftVersion":"1.21.1","distributionVersion":"21.1.77","port":25565}""", handler.Peticiones[0].Cuerpo);
        Assert.Equal(("NeoForge", "Stopped", null), (server.Type, server.RuntimeState, server.RuntimeProcessId));
    }

    [Fact]
    public async Task UploadPaperPluginArchiveAsync_SendsTheFileAsMultipartBesideTheServersRoute()
    {
        string path = Path.Combine(_dir, "plugins.zip");
        File.WriteAllBytes(path, [1, 2, 3]);
        var handler = new HandlerGrabador(_ => Json("""{"installed":["a.jar"]}"""));
        var api = new MinecraftServerApiClient(new HttpClient(handler));
        // Uploading also needs a token and fails before any request without one.
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => api.UploadPaperPluginArchiveAsync("p", path));
        Session.Token = "t";

        string reply = await api.UploadPaperPluginArchiveAsync("p", path);

        var (request, body) = Assert.Single(handler.Peticiones);
        // The upload goes to the hangar route, not the servers route, as a multipart field named
        // file that carries the original file name.
        Assert.Equal("https://minecraft-api.example:5001/api/minecraft/hangar/servers/p/plugins/upload", request.RequestUri!.AbsoluteUri);
        Assert.Contains("name=file; filename=plugins.zip", body);
        Assert.Equal("""{"installed":["a.jar"]}""", reply);
    }

    [Fact]
    public async Task DownloadCurseForgeModToClientAsync_SavesTheNamedJarAndRejectsAWrongHash()
    {
        byte[] jar = [7, 7, 7];
        // The header name is quoted and starts with ../; only skins.jar may end up inside the mods
        // folder.
        var handler = new HandlerGrabador(_ => Jar(jar, "\"../skins.jar\""));
        var api = new MinecraftServerApiClient(new HttpClient(handler));

        // A hash that does not match throws InvalidDataException. The mods folder must exist
        // afterwards, because GetFiles would fail otherwise, but it holds no file.
        await Assert.ThrowsAsync<InvalidDataException>(() => api.DownloadCurseForgeModToClientAsync(286924, 5, "1.21.1", _dir, "00"));
        Assert.Empty(Directory.GetFiles(Path.Combine(_dir, "mods")));
        // The expected hash passed here is SHA-1, not the SHA-256 used for the server mod list.
        string name = await api.DownloadCurseForgeModToClientAsync(286924, 5, "1.21.1", _dir, Convert.ToHexString(SHA1.HashData(jar)));

        Assert.Equal("/api/minecraft/curseforge/mods/286924/files/5/content?minecraftVersion=1.21.1", handler.Peticiones[0].Peticion.RequestUri!.PathAndQuery);
        Assert.Equal("skins.jar", name);
        Assert.Equal(jar, File.ReadAllBytes(Path.Combine(_dir, "mods", "skins.jar")));
    }

    [Fact]
    public async Task ServerModSync_DownloadsChangedModsAndRemovesOnlyUntouchedRemovedOnes()
    {
        // Worked sync: locally, b.jar is outdated, gone.jar matches the removed list's hash, and
        // edited.jar differs from it. The server lists a.jar and b.jar, and lists gone.jar and
        // edited.jar as removed.
        byte[] newJar = [1], oldJar = [2], removedJar = [3], editedJar = [4];
        string mods = Directory.CreateDirectory(Path.Combine(_dir, "mods")).FullName;
        File.WriteAllBytes(Path.Combine(mods, "b.jar"), oldJar);
        File.WriteAllBytes(Path.Combine(mods, "gone.jar"), removedJar);
        File.WriteAllBytes(Path.Combine(mods, "edited.jar"), editedJar);
        var handler = new HandlerGrabador(r => r.RequestUri!.AbsolutePath switch
        {
            var p when p.EndsWith("/mods") => Json($$"""[{"fileName":"a.jar","sha256":"{{Sha256(newJar)}}"},{"fileName":"b.jar","sha256":"{{Sha256(newJar)}}"}]"""),
            var p when p.EndsWith("/mods/removed") => Json($$"""[{"fileName":"gone.jar","sha256":"{{Sha256(removedJar)}}"},{"fileName":"edited.jar","sha256":"{{Sha256(removedJar)}}"}]"""),
            _ => Jar(newJar),
        });
        var sync = new ServerModSyncService(new MinecraftServerApiClient(new HttpClient(handler)));

        // The check reports the folder as not current and leaves all three local files untouched.
        Assert.False((await sync.CheckAsync("s", _dir)).IsCurrent);
        Assert.Equal(3, Directory.GetFiles(mods).Length);
        var messages = new List<string>();
        var result = await sync.SyncAsync("s", _dir, messages.Add);

        // a.jar is added, b.jar updated, gone.jar removed, and edited.jar preserved because its
        // content no longer matches the removed hash. The callback receives three messages.
        Assert.Equal((1, 1, 1, 1), (result.Added, result.Updated, result.Removed, result.Preserved));
        Assert.Equal(newJar, File.ReadAllBytes(Path.Combine(mods, "a.jar")));
        Assert.Equal(newJar, File.ReadAllBytes(Path.Combine(mods, "b.jar")));
        Assert.False(File.Exists(Path.Combine(mods, "gone.jar")));
        Assert.True(File.Exists(Path.Combine(mods, "edited.jar")));
        Assert.Equal(3, messages.Count);
        // After the sync, a fresh check reports the folder as current.
        Assert.True((await sync.CheckAsync("s", _dir)).IsCurrent);
    }
}
