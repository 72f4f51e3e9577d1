/*
 * Tracks files offered for peer-to-peer transfer and streams them into a WebView2 page.
 * RegisterFileAsync stores a StorageFile in a static dictionary under a new GUID transfer id;
 * GetFile and RemoveFile look entries up and remove them. SendFileAsync reads a file in 64 KB
 * pieces and calls page functions in a fixed order: window.p2pSendFileStart once,
 * window.p2pSendFileChunk for each piece, then window.p2pSendFileEnd. BuildReceivePath picks an
 * unused destination for incoming files under a fixed local folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using Windows.Storage;

namespace LandaBex.Helpers.p2p
{
    public static class P2PFileSenderHelper
    {
        /// <summary>
        /// Keyed by transfer id. An entry stays here until RemoveFile is called with that id.
        /// </summary>
        private static readonly Dictionary<string, StorageFile> _pendingFiles = new();
        private static readonly string BasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inutil_Launcher", "p2pfiles");
        private const int ChunkSize = 64 * 1024; // 64 KB

        public static string EnsureBasePath()
        {
            // CreateDirectory does nothing when the folder already exists, so it is harmless to
            // call before every use.
            Directory.CreateDirectory(BasePath);
            return BasePath;
        }

        public static string BuildReceivePath(string fileName)
        {
            EnsureBasePath();

            // GetFileName drops any directory part, so a name such as "sub\a.txt" ends up as
            // "a.txt" directly in BasePath.
            string safeFileName = Path.GetFileName(fileName);
            string result = Path.Combine(BasePath, safeFileName);

            if (!File.Exists(result))
                return result;

            string nameWithoutExt = Path.GetFileNameWithoutExtension(safeFileName);
            string ext = Path.GetExtension(safeFileName);
            int counter = 1;

            // Counts up until a name is free. For example, if "a.txt" exists the result is
            // "a_1.txt", and if that also exists it is "a_2.txt".
            while (true)
            {
                string candidate = Path.Combine(BasePath, $"{nameWithoutExt}_{counter}{ext}");
                if (!File.Exists(candidate))
                    return candidate;
                counter++;
            }
        }

        public static async Task<(string TransferId, string FileName, long FileSize)> RegisterFileAsync(StorageFile file)
        {
            var props = await file.GetBasicPropertiesAsync();
            string transferId = Guid.NewGuid().ToString();
            _pendingFiles[transferId] = file;
            // The size is read from the file's basic properties at registration time, while
            // SendFileAsync uses the stream length at send time.
            return (transferId, file.Name, (long)props.Size);
        }

        public static StorageFile GetFile(string transferId)
        {
            return _pendingFiles.TryGetValue(transferId, out var file) ? file : null;
        }

        public static void RemoveFile(string transferId)
        {
            if (_pendingFiles.ContainsKey(transferId))
                _pendingFiles.Remove(transferId);
        }

        public static async Task SendFileAsync(WebView2 webView,string identity,string transferId,StorageFile file,Action<long, long> onProgress = null,CancellationToken cancellationToken = default)
        {
            using var stream = await file.OpenStreamForReadAsync();
            long totalSize = stream.Length;
            long sentBytes = 0;
            var buffer = new byte[ChunkSize];

            // Cancellation is checked only between script calls, and it simply returns: no end
            // call is sent to the page.
            if (cancellationToken.IsCancellationRequested) return;

            // Avisar START
            await webView.ExecuteScriptAsync($@"
        window.p2pSendFileStart({JsonSerializer.Serialize(identity)}, {JsonSerializer.Serialize(transferId)}, {JsonSerializer.Serialize(file.Name)}, {totalSize});
    ");

            int bytesRead;
            while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                if (cancellationToken.IsCancellationRequested) return;

                // Convertir a base64 y enviar chunk real
                string base64Chunk = Convert.ToBase64String(buffer, 0, bytesRead);
                await webView.ExecuteScriptAsync($@"
            window.p2pSendFileChunk({JsonSerializer.Serialize(identity)}, {JsonSerializer.Serialize(transferId)}, '{base64Chunk}', {bytesRead});
        ");

                sentBytes += bytesRead;
                // Reports cumulative bytes and the total. With full reads, a 150 KB file reports
                // 64 KB, 128 KB and then 150 KB.
                onProgress?.Invoke(sentBytes, totalSize);
            }

            if (cancellationToken.IsCancellationRequested) return;

            // Avisar END
            await webView.ExecuteScriptAsync($@"
        window.p2pSendFileEnd({JsonSerializer.Serialize(identity)}, {JsonSerializer.Serialize(transferId)});
    ");
        }
    }
}
