/*
 * Pone la carpeta mods de un cliente NeoForge al día con la del servidor: descarga los .jar que
 * faltan o cuyo SHA-256 no coincide y borra los que el servidor quitó, salvo los que se cambiaron a
 * mano (su SHA-256 ya no es el del mod quitado), que se conservan. CheckAsync cuenta lo mismo sin
 * tocar ningún archivo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace LandaBex.Services.Api;

public sealed class ServerModSyncService
{
    private readonly MinecraftServerApiClient _api;

    public ServerModSyncService(MinecraftServerApiClient api) => _api = api;

    public Task<ServerModSyncResult> CheckAsync(string serverName, string clientDirectory, CancellationToken ct = default)
        => RunAsync(serverName, clientDirectory, null, false, ct);

    public Task<ServerModSyncResult> SyncAsync(string serverName, string clientDirectory, Action<string>? progress = null, CancellationToken ct = default)
        => RunAsync(serverName, clientDirectory, progress, true, ct);

    private async Task<ServerModSyncResult> RunAsync(string serverName, string clientDirectory, Action<string>? progress, bool apply, CancellationToken ct)
    {
        List<ServerModFileDto> mods = await _api.GetServerModsAsync(serverName, ct);
        List<RemovedServerModDto> removed = await _api.GetRemovedServerModsAsync(serverName, ct);
        string modsDirectory = Path.Combine(clientDirectory, "mods");
        ServerModSyncResult result = new();
        foreach (ServerModFileDto mod in mods)
        {
            if (string.IsNullOrWhiteSpace(mod.FileName) || mod.FileName != Path.GetFileName(mod.FileName) || !mod.FileName.EndsWith(".jar", StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("ServerAPI devolvió un nombre de mod no válido.");
            string localPath = Path.Combine(modsDirectory, mod.FileName);
            bool exists = File.Exists(localPath);
            if (exists && (await HashAsync(localPath, ct)).Equals(mod.Sha256, StringComparison.OrdinalIgnoreCase))
                continue;
            if (exists) result.Updated++; else result.Added++;
            if (!apply) continue;
            progress?.Invoke((exists ? "Actualizando " : "Descargando ") + mod.FileName + "…");
            await _api.DownloadServerModToClientAsync(serverName, mod, clientDirectory, ct);
        }
        foreach (RemovedServerModDto mod in removed)
        {
            // Un nombre que el servidor vuelve a tener, o que no es un .jar suelto, no se toca.
            if (mods.Any(current => string.Equals(current.FileName, mod.FileName, StringComparison.OrdinalIgnoreCase))
                || string.IsNullOrWhiteSpace(mod.FileName) || mod.FileName != Path.GetFileName(mod.FileName))
                continue;
            string localPath = Path.Combine(modsDirectory, mod.FileName);
            if (!File.Exists(localPath)) continue;
            if (!(await HashAsync(localPath, ct)).Equals(mod.Sha256, StringComparison.OrdinalIgnoreCase))
            {
                result.Preserved++;
                continue;
            }
            result.Removed++;
            if (!apply) continue;
            progress?.Invoke("Quitando " + mod.FileName + "…");
            File.Delete(localPath);
        }
        return result;
    }

    private static async Task<string> HashAsync(string path, CancellationToken ct)
    {
        await using FileStream stream = File.OpenRead(path);
        return Convert.ToHexString(await SHA256.HashDataAsync(stream, ct));
    }
}
