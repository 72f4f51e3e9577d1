/*
 * Runs one shared MonoTorrent engine and an in-memory table of downloads keyed by Id, guarded by a
 * single lock. InicializarAsync must run first: it builds the engine, fills the table from the
 * JSON files in RootFolder and can restart unfinished items through IniciarDescargaAsync.
 * IniciarDescargaAsync enforces the concurrency limit and attaches a TorrentManager to each item.
 * ActualizarEstados copies live manager data into the items for display, while the stop, delete
 * and shutdown methods detach managers, remove entries and write or delete files. The per-item
 * JSON written by GuardarEstadoAsync is the same file CargarEstadoAsync reads on the next start.
 */
using LandaBex.Helpers;
using LandaBex.Helpers.MainWindow;
using LandaBex.Models;
using MonoTorrent;
using MonoTorrent.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace LandaBex.Services
{
    public static class TorrentService
    {
        /// <summary>
        /// Created once by InicializarAsync. IniciarDescargaAsync initializes it when it is null,
        /// while the stop, delete and shutdown methods simply return.
        /// </summary>
        private static ClientEngine? _engine;

        // Descargas en memoria
        private static readonly Dictionary<string, TorrentDownload> _descargas = new();
        /// <summary>
        /// Guards _descargas. ActualizarEstados holds it for the whole refresh loop, so
        /// registration and removal wait until a refresh finishes.
        /// </summary>
        private static readonly object _lock = new();
        private static readonly Dictionary<string, double> _prevProgress = new();
        private static readonly Dictionary<string, DateTime> _prevTimestamp = new();
        /// <summary>
        /// Set right after the engine exists and before loading and resuming. The
        /// IniciarDescargaAsync calls made during resume therefore see a non-null engine and never
        /// re-enter initialization.
        /// </summary>
        private static bool _inicializado;

        // 🔥 Inicializar el motor UNA sola vez
        public static async Task InicializarAsync()
        {
            if (_inicializado) return;

            var settingsBuilder = new EngineSettingsBuilder
            {

                AllowPortForwarding = true,
                AutoSaveLoadFastResume = true,
                AutoSaveLoadDhtCache = true,
                AutoSaveLoadMagnetLinkMetadata = true,
                CacheDirectory = TorrentPaths.RootFolder
            };

            _engine = new ClientEngine(settingsBuilder.ToSettings());

            _inicializado = true;

            var settings = SettingsManager.Settings;

            // Cargar descargas guardadas
            await CargarEstadoAsync();

            // Reanudar
            if (settings != null && settings.TorrentAutoResume)
            {
                // Missing settings disable auto-resume. Each unfinished item is started in turn and
                // awaited, so the concurrency limit sees managers already attached, and a failed
                // start leaves that item with an error description.
                foreach (var d in Descargas)
                {
                    if (!d.IsCompleted)
                    {
                        try { await IniciarDescargaAsync(d); } catch { d.EstadoDescripcion = "Error"; }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while downloads are
        /// added or removed. The TorrentDownload objects themselves are shared, not copied.
        /// </summary>
        public static IReadOnlyCollection<TorrentDownload> Descargas
        {
            get { lock (_lock) return new List<TorrentDownload>(_descargas.Values).AsReadOnly(); }
        }

        /// <summary>
        /// Keyed by Id, so registering an item whose Id is already present replaces the earlier
        /// entry.
        /// </summary>
        public static void RegistrarTorrent(TorrentDownload item)
        {
            lock (_lock)
                _descargas[item.Id] = item;
        }

        // -------------------------------
        // ▶ INICIAR DESCARGA
        // -------------------------------
        public static async Task IniciarDescargaAsync(TorrentDownload item, System.Threading.CancellationToken ct = default)
        {
            if (_engine == null)
                await InicializarAsync();

            if (_engine == null)
                throw new InvalidOperationException("El motor de torrents no se ha inicializado.");
            var settings = SettingsManager.Settings;

            // Control concurrencia máximo
            int maxSimultaneas = Math.Max(1, settings?.TorrentMaxDownloads ?? 3);
            // Only managers in Downloading, Starting or Hashing count as active; Seeding, Paused
            // and Metadata do not. With the default limit of 3 and three counted managers, a
            // fourth call only sets the queued description and returns without registering or
            // starting the item. Math.Max turns a setting of 0 or less into 1.
            int activas;
            lock (_lock)
            {
                activas = _descargas.Values.Count(d => d.Manager != null && (d.Manager.State == TorrentState.Downloading || d.Manager.State == TorrentState.Starting || d.Manager.State == TorrentState.Hashing));
            }
            if (activas >= maxSimultaneas)
            {
                item.EstadoDescripcion = "En cola (límite descargas simultáneas)"; return;
            }

            // A .torrent file takes priority when it exists on disk, and the magnet is used only
            // when it does not. When a magnet is present, the string returned by
            // EnsurePublicTrackers replaces MagnetUri even if the .torrent file ends up being
            // used.
            bool hasTorrentFile = !string.IsNullOrWhiteSpace(item.TorrentFilePath) && System.IO.File.Exists(item.TorrentFilePath);
            bool hasMagnet = !string.IsNullOrWhiteSpace(item.MagnetUri);

            if (hasMagnet)
            {
                // Inyectar trackers públicos (si la opción está activada)
                item.MagnetUri = LandaBex.Helpers.TorrentMagnetHelper.EnsurePublicTrackers(item.MagnetUri!);
            }

            if (!hasTorrentFile && !hasMagnet)
                throw new System.IO.FileNotFoundException("No se encuentra el archivo .torrent ni un magnet válido.", item.TorrentFilePath);

            // The item enters the table before the engine work below, so it stays listed even if
            // loading or adding the torrent throws afterwards.
            RegistrarTorrent(item);

            // Each download gets its own folder derived from its Id, created before the engine
            // writes into it.
            string destino = TorrentPaths.GetTorrentDownloadFolder(item.Id);
            System.IO.Directory.CreateDirectory(destino);


            TorrentManager manager;

            if (hasTorrentFile)
            {
                // Cargar descriptor
                var torrent = await Torrent.LoadAsync(item.TorrentFilePath);

                // Reusar manager existente
                var existing = _engine.Torrents.FirstOrDefault(m => m.InfoHashes.V1 == torrent.InfoHashes.V1);

                // An engine manager with the same v1 info hash is reused instead of adding the
                // torrent a second time. This happens, for example, after DejarDeCompartirAsync
                // stopped the manager but left it in the engine.
                if (existing != null)
                {
                    manager = existing;
                }
                else
                {
                    // These settings apply only to newly added managers; a reused manager keeps
                    // the settings it was added with.
                    var torrentSettings = new TorrentSettingsBuilder
                    {
                        MaximumConnections = 60,
                        CreateContainingDirectory = true
                    }.ToSettings();

                    manager = await _engine.AddAsync(torrent, destino, torrentSettings);
                }
            }
            else
            {
                var magnet = MagnetLink.Parse(item.MagnetUri);
                var existing = _engine.Torrents.FirstOrDefault(m => m.InfoHashes.V1 == magnet.InfoHashes.V1);

                // Si existe un manager que no resolvió metadata, quitarlo para evitar la excepción
                if (existing != null && existing.Torrent == null)
                {
                    // If stopping or removal throws before existing is cleared, existing still
                    // points at the manager without metadata, and that manager is reused as it is.
                    try
                    {
                        if (existing.State != TorrentState.Stopped && existing.State != TorrentState.Stopping)
                        {
                            await existing.StopAsync();
                        }
                        await _engine.RemoveAsync(existing);
                        existing = null; // forzar que se cree uno nuevo
                    }
                    catch
                    {
                        // ignorar si falla, seguiremos intentando añadir
                    }
                }

                if (existing == null)
                {
                    manager = await _engine.AddAsync(magnet, destino);
                }
                else
                {
                    manager = existing;
                }
            }

            // State is first set to Downloading and then overwritten with the manager's real
            // state. Only Stopped or Paused managers are started, so a reused manager that is
            // already running or hashing is left alone.
            item.Manager = manager;
            item.State = TorrentState.Downloading;

            if (manager.State == TorrentState.Stopped || manager.State == TorrentState.Paused)
            {
                await manager.StartAsync();
            }

            item.State = manager.State;
        }


        // -------------------------------
        // 🔄 ACTUALIZAR ESTADOS
        // -------------------------------
        public static void ActualizarEstados()
        {
            // Refreshes every registered item from its manager while holding the lock. Items with
            // no manager, such as ones loaded from disk and not yet started, keep their stored
            // values. State, description and progress are copied before the metadata check, so a
            // magnet still fetching metadata shows its state while speed and time show
            // placeholders.
            lock (_lock)
            {
                foreach (var kvp in _descargas)
                {
                    var item = kvp.Value;
                    var mgr = item.Manager;
                    if (mgr == null)
                        continue;

                    try
                    {
                        item.State = mgr.State;
                        item.EstadoDescripcion = TraducirEstado(mgr.State);
                        item.Progress = mgr.PartialProgress;

                        // If metadata not yet available, don't access Monitor/Torrent (avoids NullReferenceException)
                        if (mgr.Torrent == null || mgr.Monitor == null)
                        {
                            item.TimeRemaining = "--:--:--";
                            item.DownloadSpeed = "0 KB/s";
                            item.NotifyUI();
                            continue;
                        }

                        // Notificación al completar (mostrar una vez cuando llegue a 100%)
                        if (mgr.State == TorrentState.Seeding && item.Progress >= 1.0 && !item.NotificadoCompletado)
                        {
                            // NotificadoCompletado makes the toast fire once per item object: the
                            // first refresh that sees Seeding at full progress sets it. The cover
                            // is used only when ImageUrl is an existing local file. A URL or a
                            // missing file falls back to the torrent icon, whose path is resolved
                            // against the application's base directory.
                            item.NotificadoCompletado = true;
                            // Toast con imagen (miniatura si existe, si no icono de torrent)
                            WindowsToastHelper.Enviar(
                                titulo: "Descarga completada",
                                mensaje: $"El torrent \"{item.Title}\" ha finalizado.",
                                rutaImagen: !string.IsNullOrWhiteSpace(item.ImageUrl) && System.IO.File.Exists(item.ImageUrl)
                                    ? item.ImageUrl
                                    : System.IO.Path.Combine(AppContext.BaseDirectory, "Assets/Icons/torrent.png")
                            );
                        }

                        try
                        {
                            // Seeds and leechers are read in separate try blocks, so one failing
                            // read leaves the other value and the rest of the refresh intact.
                            // Peers receives the leecher count, not the total peer count.
                            item.Seeds = mgr.Peers?.Seeds ?? 0;
                        }
                        catch { }

                        try
                        {
                            // Leechers aproximan lo que otros están descargando de este peer
                            item.Peers = mgr.Peers?.Leechs ?? 0;
                        }
                        catch { }

                        // A failed rate read counts as 0, which makes the time shown fall back to
                        // the placeholder.
                        long bytesPorSegundo = 0;
                        try
                        {
                            bytesPorSegundo = mgr.Monitor.DownloadRate;
                        }
                        catch { bytesPorSegundo = 0; }

                        item.DownloadSpeed = FormatearVelocidad(bytesPorSegundo);

                        // Estimación del tiempo restante
                        long totalSize = mgr.Torrent.Size;
                        long descargado = 0;
                        try
                        {
                            descargado = (long)(totalSize * (mgr.PartialProgress / 100.0));
                        }
                        catch { }

                        // Time left is the remaining bytes divided by the current rate, truncated
                        // to whole seconds. For example, 10,000,000 bytes left at 100,000 B/s
                        // gives 100 s, shown as 00:01:40. A zero rate or nothing left shows the
                        // placeholder.
                        long bytesRestantes = totalSize - descargado;

                        if (bytesPorSegundo > 0 && bytesRestantes > 0)
                        {
                            long segundosRestantes = bytesRestantes / bytesPorSegundo;
                            var ts = TimeSpan.FromSeconds(segundosRestantes);
                            item.TimeRemaining = $@"{(long)ts.TotalHours:00}:{ts:mm\:ss}";
                        }
                        else
                        {
                            item.TimeRemaining = "--:--:--";
                        }
                    }
                    catch
                    {
                        // Any other failure while refreshing one item resets its speed and time to
                        // placeholders, and the loop moves on to the next item.
                        item.TimeRemaining = "--:--:--";
                        item.DownloadSpeed = "0 KB/s";
                    }
                }
            }
        }

        // -------------------------------
        // ⏹ DEJAR DE COMPARTIR
        // -------------------------------
        public static async Task DejarDeCompartirAsync(TorrentDownload item)
        {
            // Stops the manager but keeps it attached to the item, registered in the table and
            // present in the engine. IniciarDescargaAsync can later find this same manager by info
            // hash and start it again.
            if (_engine == null || item.Manager == null)
                return;

            // Si está corriendo → pararlo
            if (item.Manager.State != TorrentState.Stopped)
                await item.Manager.StopAsync();

            item.State = item.Manager.State;
            item.EstadoDescripcion = TraducirEstado(item.State);
        }

        // -------------------------------
        // 🗑 ELIMINAR DESCARGA COMPLETA
        // -------------------------------
        public static async Task EliminarDescargaAsync(TorrentDownload item)
        {
            if (_engine == null) return;

            // Failures while stopping or removing from the engine are swallowed. The finally block
            // always detaches the manager, resets the item and removes it from the table, even if
            // one of those calls throws.
            try
            {
                // 1) Parar y desregistrar del engine
                if ((item.Manager != null) && (item.Manager.State != TorrentState.Stopped))
                {
                    try
                    {
                        await item.Manager.StopAsync();
                    }
                    catch
                    {
                    }
                }

                if (item.Manager != null)
                {
                    try
                    {
                        await _engine.RemoveAsync(item.Manager);
                    }
                    catch
                    {
                    }
                }
            }
            finally
            {
                // Liberar handles
                item.Manager = null;

                item.State = TorrentState.Stopped;
                item.Progress = 0;
                item.TimeRemaining = "--:--:--";

                lock (_lock)
                {
                    _descargas.Remove(item.Id);
                }

                _prevProgress.Remove(item.Id);
                _prevTimestamp.Remove(item.Id);
            }
            // 2) Borrar carpeta de descarga (data)
            try
            {
                // Files are then removed one group at a time, each in its own try block, so a
                // locked data folder does not prevent the .torrent, the JSON or the cover from
                // being deleted. The data folder is deleted recursively, including all downloaded
                // content.
                string folder = TorrentPaths.GetTorrentDownloadFolder(item.Id);
                if (System.IO.Directory.Exists(folder))
                    System.IO.Directory.Delete(folder, true);
            }
            catch
            {
            }

            // 3) Borrar archivo .torrent y metadata
            try
            {
                string torrentFile = TorrentPaths.GetTorrentFile(item.Id);
                if (System.IO.File.Exists(torrentFile))
                    System.IO.File.Delete(torrentFile);
            }
            catch
            {
            }

            try
            {
                string jsonFile = TorrentPaths.GetTorrentJson(item.Id);
                if (System.IO.File.Exists(jsonFile))
                    System.IO.File.Delete(jsonFile);
            }
            catch
            {
            }

            // 4) Borrar caratula.
            try
            {
                // The cover is deleted only when ImageUrl names an existing local file. An http or
                // https URL never passes File.Exists, so remote images are left untouched.
                if (!string.IsNullOrWhiteSpace(item.ImageUrl) &&
                System.IO.File.Exists(item.ImageUrl))
                    System.IO.File.Delete(item.ImageUrl);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Elimina del motor y libera manager, sin tocar la carpeta data.
        /// </summary>
        public static void LimpiarDescargaTorrent(string id)
        {
            // Unlike EliminarDescargaAsync, this runs synchronously and blocks on StopAsync while
            // holding the lock. It then detaches the manager and drops the entry, but never calls
            // RemoveAsync on the engine and leaves every file on disk.
            lock (_lock)
            {
                if (_descargas.TryGetValue(id, out var item))
                {
                    // Dejar de compartir si está activo
                    if (item.Manager != null)
                    {
                        try
                        {
                            if (item.Manager.State != TorrentState.Stopped)
                                item.Manager.StopAsync().Wait();
                        }
                        catch { }

                        item.Manager = null;
                    }

                    _descargas.Remove(id);
                }
            }
        }


        // -------------------------------
        // 🛑 PARAR TODO (salida del juego)
        // -------------------------------
        public static async Task PararTodoAsync()
        {
            if (_engine == null) return;

            // Iterates a snapshot from Descargas and stops every manager not already stopped or stopping.
            // Afterwards every registered item, running or not, has its JSON rewritten.
            foreach (var item in Descargas)
            {
                if (item.Manager != null &&
                    item.Manager.State != TorrentState.Stopped && item.Manager.State != TorrentState.Stopping)
                {
                    await item.Manager.StopAsync();
                }
            }

            await GuardarEstadoAsync();
        }

        // -------------------------------
        // 💾 Guardar / Cargar estado
        // -------------------------------
        private static async Task CargarEstadoAsync()
        {
            // The table is cleared only after the folder listing succeeds, so a listing failure
            // leaves it as it was. A file that fails to read or parse is skipped. Loaded items
            // have no manager and stay inert until IniciarDescargaAsync starts them.
            try
            {
                string carpeta = Helpers.TorrentPaths.RootFolder;

                // Cargar metadatas reales (*.json dentro de la carpeta de torrents)
                var archivos = System.IO.Directory.GetFiles(carpeta, "*.json", System.IO.SearchOption.TopDirectoryOnly);

                lock (_lock) _descargas.Clear();

                foreach (var archivo in archivos)
                {
                    try
                    {
                        string json = await System.IO.File.ReadAllTextAsync(archivo);
                        var meta = System.Text.Json.JsonSerializer.Deserialize<LandaBex.Models.TorrentMetadata>(json);

                        if (meta == null)
                            continue;

                        // Unlike TorrentLocalStore.Cargar, the image value is always joined to
                        // ImagesRoot, and the category is taken as stored without normalization.
                        var t = new TorrentDownload
                        {
                            Id = meta.Id,
                            Title = meta.Title,
                            ImageUrl = System.IO.Path.Combine(TorrentPaths.ImagesRoot, meta.Image),
                            TorrentFilePath = string.IsNullOrWhiteSpace(meta.TorrentFile)
                                                ? ""
                                                : System.IO.Path.Combine(TorrentPaths.RootFolder, meta.TorrentFile),
                            MagnetUri = meta.MagnetUri,
                            Progress = meta.Progress,
                            TimeRemaining = "--:--:--",
                            Category = meta.Category
                        };

                        lock (_lock) _descargas[t.Id] = t;
                    }
                    catch { }
                }
            }
            catch { }
        }


        private static async Task GuardarEstadoAsync()
        {
            try
            {
                var settings = SettingsManager.Settings;
                // Category saving defaults to on when settings are missing. With it off, the
                // category already stored in the item's JSON file is written back instead of the
                // in-memory one; if that file cannot be read, the in-memory category is used.
                bool saveCategories = settings?.TorrentSaveCategories ?? true;

                // Convertir a metadata
                var lista = new List<TorrentMetadata>();

                // The metadata list is built under the lock, and the files are written only after
                // the lock is released.
                lock (_lock)
                {
                    foreach (TorrentDownload t in _descargas.Values)
                    {
                        // Si no guardamos categorías, al regenerar JSON mantenemos la existente (si hay) en lugar de sobrescribir
                        string categoryToWrite = t.Category;
                        if (!saveCategories)
                        {
                            try
                            {
                                string existingJson = System.IO.File.ReadAllText(TorrentPaths.GetTorrentJson(t.Id));
                                var existingMeta = System.Text.Json.JsonSerializer.Deserialize<TorrentMetadata>(existingJson);
                                if (existingMeta != null) categoryToWrite = existingMeta.Category;
                            }
                            catch { }
                        }

                        // Only file names are stored for the image and the .torrent, so
                        // C:\...\Images\abc.jpg is saved as abc.jpg and re-rooted when loaded.
                        lista.Add(new TorrentMetadata
                        {
                            Id = t.Id,
                            Title = t.Title,
                            Image = System.IO.Path.GetFileName(t.ImageUrl ?? ""),
                            TorrentFile = System.IO.Path.GetFileName(t.TorrentFilePath),
                            MagnetUri = t.MagnetUri,
                            Progress = t.Progress,
                            Category = categoryToWrite
                        });
                    }
                }

                // Guardar cada torrent en su JSON individual
                foreach (var meta in lista)
                {
                    // Each item overwrites its own JSON file. A failed write is logged and the
                    // loop goes on, so the items after it are still written.
                    try
                    {
                        string rutaJson = TorrentPaths.GetTorrentJson(meta.Id);

                        string json = System.Text.Json.JsonSerializer.Serialize(meta, new System.Text.Json.JsonSerializerOptions
                        {
                            WriteIndented = true
                        });

                        await System.IO.File.WriteAllTextAsync(rutaJson, json);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"❌ Error guardando {meta.Id}: {ex.Message}");
                    }
                }
            }
            catch
            {
            }
        }

        // -------------------------------
        // 🔧 Helpers
        // -------------------------------
        private static string TraducirEstado(TorrentState estado)
        {
            // Maps engine states to the Spanish labels shown in the UI. Any state not listed falls
            // back to the enum name.
            return estado switch
            {
                TorrentState.Stopped => "Detenido",
                TorrentState.Starting => "Iniciando...",
                TorrentState.Downloading => "Descargando...",
                TorrentState.Seeding => "Completado (Compartiendo)",
                TorrentState.Hashing => "Verificando archivos...",
                TorrentState.HashingPaused => "Verificación pausada",
                TorrentState.Paused => "Pausado",
                TorrentState.Error => "Error",
                TorrentState.FetchingHashes => "Obteniendo hashes...",         //  estado intermedio
                TorrentState.Metadata => "Leyendo metadata...",  //  estado intermedio
                TorrentState.Stopping => "Parando...",
                _ => estado.ToString()
            };
        }

        private static string FormatearVelocidad(long bytesPorSegundo)
        {
            // Picks the largest unit that keeps the value below 1024. For example, 500 gives 500
            // B/s, 1536 gives 1.5 KB/s and 3,145,728 gives 3.0 MB/s, while zero or negative rates
            // give 0 KB/s.
            if (bytesPorSegundo <= 0)
                return "0 KB/s";

            double kb = bytesPorSegundo;

            if (kb < 1024) return $"{kb:0} B/s";
            kb /= 1024;

            if (kb < 1024) return $"{kb:0.0} KB/s";
            kb /= 1024;

            return $"{kb:0.0} MB/s";
        }


        /// <summary>
        /// Moves every top-level subfolder of oldPath into newPath, while loose files directly
        /// inside oldPath stay where they are. Blank paths or a missing source do nothing.
        /// </summary>
        public static async Task MoverDescargasAsync(string oldPath, string newPath)
        {
            if (string.IsNullOrWhiteSpace(oldPath) || string.IsNullOrWhiteSpace(newPath))
                return;

            if (!System.IO.Directory.Exists(oldPath))
                return;

            System.IO.Directory.CreateDirectory(newPath);

            foreach (var dir in System.IO.Directory.GetDirectories(oldPath))
            {
                try
                {
                    string destino = System.IO.Path.Combine(newPath, System.IO.Path.GetFileName(dir));

                    // When a folder with the same name already exists at the destination, or the
                    // destination lies on another volume, files are copied in under their relative
                    // paths, overwriting same-named files, and the source folder is then deleted.
                    // Otherwise the whole folder moves in one Directory.Move call.
                    if (System.IO.Directory.Exists(destino) ||
                        !string.Equals(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(dir)), System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(destino)), StringComparison.OrdinalIgnoreCase))
                    {
                        // Fusionar con la carpeta ya existente en el destino
                        foreach (var archivo in System.IO.Directory.GetFiles(dir, "*.*", System.IO.SearchOption.AllDirectories))
                        {
                            string destArchivo = System.IO.Path.Combine(destino, System.IO.Path.GetRelativePath(dir, archivo));
                            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destArchivo)!);
                            System.IO.File.Copy(archivo, destArchivo, true);
                        }

                        System.IO.Directory.Delete(dir, true);
                    }
                    else
                    {
                        // 🔥 Usamos directamente Move(), es más eficiente
                        System.IO.Directory.Move(dir, destino);
                    }
                }
                catch (Exception exFolder)
                {
                    // A failing folder is logged to the console and skipped, so the remaining
                    // folders are still moved.
                    Console.WriteLine($"❌ Error moviendo {dir}: {exFolder.Message}");
                }
            }

            // All the work above is synchronous; this short delay is the method's only await.
            await Task.Delay(10);
        }


        
    }
}
