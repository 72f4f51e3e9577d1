/*
 * Keeps one MonoTorrent ClientEngine and an in-memory map of TorrentDownload items keyed by Id,
 * shared by every method and guarded by _lock. InicializarAsync builds the engine once, reloads
 * items from the JSON files in the torrents root through CargarEstadoAsync, and can restart
 * unfinished ones through IniciarDescargaAsync. That method enforces the simultaneous-download
 * limit before it adds a torrent to the engine. ActualizarEstados copies state, progress, peers,
 * speed and remaining time from each manager onto its item. DejarDeCompartirAsync,
 * EliminarDescargaAsync and LimpiarDescargaTorrent stop or drop items, and PararTodoAsync stops
 * everything and then writes metadata through GuardarEstadoAsync.
 */
using MonoTorrent.Client;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.Json;
using LandaBex.Models;
using LandaBex.Helpers;
using System.Threading;
using System.Threading.Tasks;
using LandaBex.Helpers.MainWindow;


namespace LandaBex.Services
{
    /// <summary>
    /// Servicio centralizado para gestionar torrents dentro de Inutil_Launcher.
    /// Basado en MonoTorrent.
    /// </summary>
    public static class TorrentService
    {
        /// <summary>
        /// Created once by InicializarAsync. Methods that find it null either return early or
        /// initialize first.
        /// </summary>
        private static ClientEngine _engine;
        /// <summary>
        /// Set right after the engine is created and before saved state is loaded, so a second call
        /// returns immediately even while the first is still awaiting.
        /// </summary>
        private static bool _inicializado = false;

        // Inicializa MonoTorrent
        public static async Task InicializarAsync()
        {
            if (_inicializado)
                return;

            // Fast-resume data, the DHT cache and magnet-link metadata are saved and loaded
            // automatically in the torrents root folder.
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

            // Cargar configuración de la app
            LauncherSettings settings = SettingsManager.Settings;

            // Cargar torrents guardados desde disco
            await CargarEstadoAsync();

            // Auto-resume runs only when settings exist and enable it. Descargas is a snapshot, so
            // the loop is not disturbed when IniciarDescargaAsync registers the same items again.
            // Each call still applies the download limit, so items beyond it are only marked as
            // queued.
            if (settings != null && settings.TorrentAutoResume)
            {
                foreach (var item in Descargas)
                {
                    if (!item.IsCompleted)
                    {
                        try
                        {
                            await IniciarDescargaAsync(item);
                        }
                        catch
                        {
                            // Si alguna falla, simplemente seguimos con las demás
                        }
                    }
                }
            }
            
        }

        // Lista de descargas gestionadas
        public static IReadOnlyCollection<TorrentDownload> Descargas
        {
            // Builds a new list under the lock on every read, so callers can enumerate it while
            // other methods add or remove entries.
            get
            {
                // La lista única de verdad será _descargas, pero aquí la exponemos como colección de solo lectura
                lock (_lock)
                    return new List<TorrentDownload>(_descargas.Values).AsReadOnly();
            }
        }

        // ============================================================
        //   REGISTRO EN memoria del torrent para gestión posterior
        // ============================================================
        public static void RegistrarTorrent(TorrentDownload item)
        {
            // Keyed by Id, so registering the same Id again replaces the earlier object with the
            // new one.
            lock (_lock)
            {
                _descargas[item.Id] = item; // actualiza si ya existe o añade si no
            }
        }

        // ============================================================
        //    INICIAR descarga de un torrent
        // ============================================================
        public static async Task IniciarDescargaAsync(TorrentDownload item, CancellationToken ct = default)
        {
            // The engine is created on demand. If it is still null afterwards, the call fails with
            // InvalidOperationException.
            if (_engine == null)
                await InicializarAsync();

            if (_engine == null)
                throw new InvalidOperationException("El motor de torrents no se ha inicializado.");

            // Respetar el límite de descargas simultáneas
            LauncherSettings settings = SettingsManager.Settings;
            // Missing settings default to 3, and a configured limit of 0 or less is raised to 1.
            int maxSimultaneas = Math.Max(1, settings?.TorrentMaxDownloads ?? 3);

            int activas;
            lock (_lock)
            {
                // Only managers in Downloading, Starting or Hashing count as active. Seeding,
                // paused, stopped or unstarted items do not take a slot.
                activas = _descargas.Values.Count(d => d.Manager != null &&
                    (d.Manager.State == TorrentState.Downloading ||
                     d.Manager.State == TorrentState.Starting ||
                     d.Manager.State == TorrentState.Hashing));
            }

            // At or over the limit, the item is only relabelled and the method returns without
            // registering, loading or starting it and without throwing.
            if (activas >= maxSimultaneas)
            {
                // Dejamos el torrent en cola para que lo arranque el sistema más adelante
                item.EstadoDescripcion = "En cola (límite descargas simultáneas)";
                return;
            }

            // Checked after the limit, so an item with a missing .torrent file does not throw
            // while it is only being queued.
            if (string.IsNullOrWhiteSpace(item.TorrentFilePath) || !File.Exists(item.TorrentFilePath))
                throw new FileNotFoundException("No se encuentra el archivo .torrent", item.TorrentFilePath);

            // Registrar en colección local
            RegistrarTorrent(item);

            // Cargar el .torrent
            var torrent = await MonoTorrent.Torrent.LoadAsync(item.TorrentFilePath);

            // Carpeta destino
            string destino = TorrentPaths.GetTorrentDownloadFolder(item.Id);
            Directory.CreateDirectory(destino);

            // Evitar duplicados
            var existing = _engine.Torrents.FirstOrDefault(m => m.InfoHashes.V1 == torrent.InfoHashes.V1);
            TorrentManager manager;

            // If the engine already holds a manager with the same V1 info hash, that manager is
            // reused instead of adding the torrent a second time.
            if (existing != null)
            {
                manager = existing;
            }
            else
            {
                // New torrents get at most 60 connections, and their files go into a containing
                // directory created inside the per-Id download folder.
                var torrentSettings = new TorrentSettingsBuilder
                {
                    MaximumConnections = 60,
                    CreateContainingDirectory = true
                }.ToSettings();

                manager = await _engine.AddAsync(torrent, destino, torrentSettings);
            }

            // Guardar manager en el torrent
            item.Manager = manager;
            item.State = TorrentState.Downloading;

            // Iniciar descarga si no ha arrancado
            if (manager.State == TorrentState.Stopped)
                await manager.StartAsync();

            // After StartAsync the manager may report Starting or Hashing rather than Downloading.
            // A reused manager that was not Stopped keeps whatever state it already had.
            item.State = manager.State;
        }




        // ============================================================
        //   ACTUALIZAR todos los estados y progreso real
        // ============================================================
        public static void ActualizarEstados()
        {
            // The lock is held for the whole pass, so the map cannot change while item fields are
            // being updated.
            lock (_lock)
            {
                foreach (var kv in _descargas)
                {
                    var torrent = kv.Value;
                    var m = torrent.Manager;

                    // Items that were never started, or whose manager has no torrent or monitor
                    // yet, keep their previous values.
                    if (m == null || m.Torrent == null || m.Monitor == null)
                        continue;

                    try
                    {
                        torrent.State = m.State;
                        torrent.EstadoDescripcion = TraducirEstado(m.State);
                        torrent.Progress = m.PartialProgress;

                        // Detectar cuando el torrent se completa (transición a Seeding) y enviar toast
                        if (m.State == TorrentState.Seeding && torrent.Progress >= 1 && !torrent.NotificadoCompletado)
                        {
                            // The flag is set before sending, so each item object produces at most
                            // one completion toast even though this runs on every poll.
                            // GuardarEstadoAsync does not write it to the metadata JSON.
                            torrent.NotificadoCompletado = true;
                            // Falls back to the bundled torrent icon when the item has no image
                            // path or the file no longer exists.
                            var imagen = !string.IsNullOrWhiteSpace(torrent.ImageUrl) && System.IO.File.Exists(torrent.ImageUrl) ? torrent.ImageUrl : Path.Combine(AppContext.BaseDirectory, "Assets/Icons/torrent.png");
                            WindowsToastHelper.Enviar("Descarga completada", $"El torrent \"{torrent.Title}\" ha finalizado.", imagen);
                        }

                        // --- PEERS (seeders) ---
                        try
                        {
                            // Each peer read has its own try, so a failure keeps the previous
                            // Seeds or Peers value instead of aborting the rest of the update.
                            torrent.Seeds = m.Peers?.Seeds ?? 0;
                        }
                        catch { }

                        // --- LEECHS ---
                        try
                        {
                            torrent.Peers = m.Peers?.Leechs ?? 0;
                        }
                        catch { }

                        // =========================
                        //   VELOCIDAD
                        // =========================
                        long bytesPorSegundo = 0;
                        try
                        {
                            // If the rate cannot be read it stays 0, which shows as "0 KB/s" and
                            // makes the remaining time "--:--:--".
                            bytesPorSegundo = m.Monitor.DownloadRate;
                        }
                        catch { }

                        torrent.DownloadSpeed = FormatearVelocidad(bytesPorSegundo);

                        // =========================
                        //   TIEMPO RESTANTE (VERSIÓN ESTABLE)
                        // =========================
                        long tamanoTotal = m.Torrent.Size;
                        long bytesReceibidos = 0;
                        try
                        {
                            // Progress is read as a percentage: a 1,073,741,824-byte torrent at 50
                            // gives 536,870,912 received bytes.
                            bytesReceibidos = (long)(tamanoTotal * (m.Progress / 100.0));
                        }
                        catch { }

                        long bytesRestantes = tamanoTotal - bytesReceibidos;

                        if (bytesPorSegundo > 0 && bytesRestantes > 0)
                        {
                            // Integer division truncates. For example, 536,870,912 remaining bytes
                            // at 1,048,576 B/s gives 512 s, shown as 00:08:32. Using TotalHours
                            // keeps durations longer than a day from wrapping back to 00.
                            long segundosRestantes = bytesRestantes / bytesPorSegundo;
                            var ts = TimeSpan.FromSeconds(segundosRestantes);
                            torrent.TimeRemaining = $"{(long)ts.TotalHours:00}:{ts.Minutes:00}:{ts.Seconds:00}";
                        }
                        else
                        {
                            // Used when there is no measured speed or nothing is left to download.
                            torrent.TimeRemaining = "--:--:--";
                        }
                    }
                    catch
                    {
                        // Any other failure for this item resets only its speed and time text, and
                        // the loop continues with the next item.
                        torrent.TimeRemaining = "--:--:--";
                        torrent.DownloadSpeed = "0 KB/s";
                    }
                }
            }
        }






        // ============================================================
        //   DEJAR DE COMPARTIR (pausar sin borrar archivos)
        // ============================================================
        public static async Task DejarDeCompartirAsync(TorrentDownload item)
        {
            // Does nothing unless the engine exists and the item has a manager. The manager stays
            // attached and registered, so IniciarDescargaAsync finds it by info hash and can start
            // it again.
            if (_engine == null || item.Manager == null)
                return;

            if (item.Manager.State != TorrentState.Stopped)
                await item.Manager.StopAsync();

            item.State = item.Manager.State;
            item.EstadoDescripcion = TraducirEstado(item.State);
        }

        // ============================================================
        //   ELIMINAR COMPLETAMENTE un torrent (quita engine + archivos)
        // ============================================================
        public static async Task EliminarDescargaAsync(TorrentDownload item)
        {
            // Without an engine nothing is cleaned up, not even the in-memory entry or the files
            // on disk.
            if (_engine == null)
                return;

            // Stop and remove failures are swallowed one by one, so the finally block always
            // resets the item.
            try
            {
                // Parar si está compartiendo o descargando
                if (item.Manager != null && item.Manager.State != TorrentState.Stopped)
                {
                    try { await item.Manager.StopAsync(); } catch { }
                }

                // Quitar del engine si aún está ahí
                if (item.Manager != null)
                {
                    try { await _engine.RemoveAsync(item.Manager); } catch { }
                }
            }
            finally
            {
                // Siempre limpiar estado en memoria
                item.Manager = null;
                item.State = TorrentState.Stopped;
                item.Progress = 0;
                item.TimeRemaining = "--:--:--";

                // The item is reset and dropped from the map even if stopping or removing it from
                // the engine failed.
                lock (_lock)
                {
                    _descargas.Remove(item.Id);
                }
                // Limpiar datos en memoria usados para velocidad
                _prevProgress.Remove(item.Id);
 
                _prevTimestamp.Remove(item.Id);
            }

            // Borrar carpeta de descargas del torrent
            try
            {
                // File deletions run only after the in-memory cleanup. Each is attempted on its
                // own, so one failing delete does not stop the others.
                string folder = TorrentPaths.GetTorrentDownloadFolder(item.Id);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
            catch { /* sin romper si falla */ }

            // Borrar archivo .torrent
            try
            {
                string torrentFile = TorrentPaths.GetTorrentFile(item.Id);
                if (File.Exists(torrentFile))
                    File.Delete(torrentFile);
            }
            catch { /* sin romper si falla */ }

            // Borrar metadata JSON
            try
            {
                string jsonFile = TorrentPaths.GetTorrentJson(item.Id);
                if (File.Exists(jsonFile))
                    File.Delete(jsonFile);
            }
            catch { /* sin romper si falla */ }

            // Borrar imagen
            try
            {
                // ImageUrl holds the absolute path built at load time, so the image file is
                // deleted directly.
                if (!string.IsNullOrWhiteSpace(item.ImageUrl) && File.Exists(item.ImageUrl))
                    File.Delete(item.ImageUrl);
            }
            catch { }
        }

        // ============================================================
        //   LIMPIAR de memoria un torrent (sin borrar archivos)
        // ============================================================
        public static void LimpiarDescargaTorrent(string id)
        {
            // Unlike EliminarDescargaAsync, this keeps all files and does not remove the manager
            // from the engine. StopAsync is waited on synchronously while the lock is held.
            lock (_lock)
            {
                if (_descargas.TryGetValue(id, out var torrent))
                {
                    if (torrent.Manager != null)
                    {
                        try
                        {
                            if (torrent.Manager.State != TorrentState.Stopped)
                                torrent.Manager.StopAsync().Wait();
                        }
                        catch { }

                        torrent.Manager = null;
                    }

                    // Unknown ids are ignored.
                    _descargas.Remove(id);
                }
            }
        }

        // ============================================================
        //   Parar todos los torrents antes de cerrar la app
        // ============================================================
        public static async Task PararTodoAsync()
        {
            // Without an engine nothing is stopped or saved.
            if (_engine == null)
                return;

            // Iterates a snapshot. A StopAsync exception propagates out of this method, so
            // GuardarEstadoAsync is then not reached.
            foreach (var item in Descargas)
            {
                // Managers that are already stopping are skipped, so StopAsync is not requested
                // again for them.
                if (item.Manager != null &&
                    item.Manager.State != TorrentState.Stopped &&
                    item.Manager.State != TorrentState.Stopping)
                {
                    await item.Manager.StopAsync();
                }
            }

            // Guardar en disco
            await GuardarEstadoAsync();
        }



        // ============================================================
        //   Cargar y guardar estado actual de los torrents
        // ============================================================

        private static async Task CargarEstadoAsync()
        {
            try
            {
                // Leer todos los archivos JSON desde la raíz de torrents
                var archivos = Directory.GetFiles(
                    TorrentPaths.RootFolder,
                    "*.json",
                    SearchOption.TopDirectoryOnly
                );

                // The map is cleared only after the file list has been read. If the root folder
                // cannot be listed, the outer catch leaves existing entries untouched.
                lock (_lock)
                {
                    _descargas.Clear();
                }

                foreach (var archivo in archivos)
                {
                    try
                    {
                        string json = await File.ReadAllTextAsync(archivo);
                        var meta = JsonSerializer.Deserialize<TorrentMetadata>(json);

                        if (meta == null)
                            continue;

                        // Unlike TorrentLocalStore.Cargar, Id and Category are copied exactly as
                        // stored, and the image name is always combined. A null Image makes
                        // Path.Combine throw, so that file is skipped.
                        var td = new TorrentDownload
                        {
                            Id = meta.Id,
                            Title = meta.Title,
                            ImageUrl = Path.Combine(TorrentPaths.ImagesRoot, meta.Image),
                            TorrentFilePath = Path.Combine(TorrentPaths.RootFolder, meta.TorrentFile),
                            Progress = meta.Progress,
                            TimeRemaining = "--:--:--",
                            Category = meta.Category
                        };

                        lock (_lock)
                        {
                            // A later file with the same Id replaces the earlier entry.
                            _descargas[td.Id] = td;
                        }
                    }
                    catch
                    {
                        // Si un JSON está roto, lo ignoramos
                    }
                }

                // Ojo: aquí NO reiniciamos descargas.
                // El autoresume real lo decide InicializarAsync en base
                // a LauncherSettings.TorrentAutoResume.
            }
            catch
            {
                // No romper la app por culpa de torrents
            }
        }

        /// <summary>
        /// Writes one indented JSON file per registered item. Only file names are stored for the
        /// image and .torrent, so the loaders can rebuild full paths under the images and root
        /// folders.
        /// </summary>
        private static async Task GuardarEstadoAsync()

        {
            try
            {
                var settings = SettingsManager.Settings;
                // Categories are saved unless settings are present and explicitly turn this off.
                bool saveCategories = settings?.TorrentSaveCategories ?? true;

                // Construir la lista actual de torrents con rutas relativas
                // Si no queremos guardar categorías, mantenemos la categoría existente en disco (si la hay)
                List<TorrentMetadata> lista = new List<TorrentMetadata>();
                lock (_lock)
                {
                    foreach (var d in _descargas.Values)
                    {
                        string categoryToWrite = d.Category;
                        // When saving is off, the category already on disk is kept. If that file
                        // cannot be read or parsed, the in-memory category is written instead.
                        if (!saveCategories)
                        {
                            // leer categoría previa desde JSON si existe
                            try
                            {
                                string existingJson = File.ReadAllText(TorrentPaths.GetTorrentJson(d.Id));
                                var existingMeta = JsonSerializer.Deserialize<TorrentMetadata>(existingJson);
                                if (existingMeta != null) categoryToWrite = existingMeta.Category;
                            }
                            catch { }
                        }

                        // The list is built under the lock and written afterwards, so slow disk
                        // writes do not block other users of the map.
                        lista.Add(new TorrentMetadata
                        {
                            Id = d.Id,
                            Title = d.Title,
                            Image = Path.GetFileName(d.ImageUrl ?? ""),
                            TorrentFile = Path.GetFileName(d.TorrentFilePath),
                            Progress = d.Progress,
                            Category = categoryToWrite
                        });
                    }

                }

                // Ahora hacemos el GUARDADO uno por uno con su JSON individual
                foreach (var m in lista)
                {
                    // A failure on one item is logged to the console and the remaining items are
                    // still written.
                    try
                    {
                        string rutaJson = TorrentPaths.GetTorrentJson(m.Id);

                        string json = JsonSerializer.Serialize(
                            m,
                            new JsonSerializerOptions { WriteIndented = true }
                        );

                        await File.WriteAllTextAsync(rutaJson, json);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"❌ Error guardando {m.Id}: {ex.Message}");
                    }
                }

            }
            catch
            {
                // Nunca romper la app por estado de torrents
            }
        }





        // ============================================================
        //   HELPERS
        // ============================================================
        private static string TraducirEstado(TorrentState estado)
        {
            // States without an entry fall back to the enum name.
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
                TorrentState.FetchingHashes => "Obteniendo hashes...",
                TorrentState.Metadata => "Leyendo metadata...",
                TorrentState.Stopping => "Parando...",
                _ => estado.ToString()
            };
        }

        /// <summary>
        /// Scales by 1024: 512 gives "512 B/s", 1536 gives "1.5 KB/s", and 3,145,728 gives "3.0
        /// MB/s". Zero or negative gives "0 KB/s".
        /// </summary>
        private static string FormatearVelocidad(long bytesPorSegundo)
        {
            if (bytesPorSegundo <= 0)
                return "0 KB/s";

            double kb = bytesPorSegundo;
            if (kb < 1024)
                return $"{kb:0} B/s";

            kb /= 1024;
            if (kb < 1024)
                return $"{kb:0.0} KB/s";

            kb /= 1024;
            return $"{kb:0.0} MB/s";
        }

        /// <summary>
        /// Every read and write of this map in this class happens inside lock (_lock).
        /// </summary>
        private static readonly Dictionary<string, TorrentDownload> _descargas = new Dictionary<string, TorrentDownload>();
        private static readonly object _lock = new object();

        

        private static readonly Dictionary<string, double> _prevProgress = new Dictionary<string, double>();
        private static readonly Dictionary<string, DateTime> _prevTimestamp = new Dictionary<string, DateTime>();


        // Mover descargas de torrents a nueva ruta (copiar + borrar)
        public static async Task MoverDescargasAsync(string oldPath, string newPath)
        {
            // Blank paths or a missing source folder make this a no-op.
            if (string.IsNullOrWhiteSpace(oldPath) || string.IsNullOrWhiteSpace(newPath))
                return;

            if (!Directory.Exists(oldPath))
                return;

            // Asegurar que la ruta destino existe
            Directory.CreateDirectory(newPath);

            // Only top-level subfolders are moved. Files sitting directly in oldPath stay where
            // they are.
            var carpetas = Directory.GetDirectories(oldPath);

            foreach (var carpeta in carpetas)
            {
                try
                {
                    var nombre = Path.GetFileName(carpeta);
                    var destino = Path.Combine(newPath, nombre);

                    // Si ya existe destino o está en otra unidad → copiar y borrar
                    if (Directory.Exists(destino) ||
                        !string.Equals(Path.GetPathRoot(Path.GetFullPath(carpeta)), Path.GetPathRoot(Path.GetFullPath(destino)), StringComparison.OrdinalIgnoreCase))
                    {
                        // Copy-then-delete is used when the target folder already exists, merging
                        // into it and overwriting same-named files, or when the volume roots
                        // differ. Directory.Move cannot cross volumes or replace an existing
                        // folder.
                        foreach (var f in Directory.GetFiles(carpeta, "*.*", SearchOption.AllDirectories))
                        {
                            var destFile = Path.Combine(destino, Path.GetRelativePath(carpeta, f));
                            Directory.CreateDirectory(Path.GetDirectoryName(destFile));
                            File.Copy(f, destFile, overwrite: true);
                        }

                        // The source is deleted only after every file has copied. A copy failure
                        // leaves it in place, and the loop moves on to the next folder.
                        Directory.Delete(carpeta, true);
                    }
                    else
                    {
                        // Same volume and no existing target, so a single rename moves the whole
                        // folder.
                        Directory.Move(carpeta, destino);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"❌ Error moviendo {carpeta}: {ex.Message}");
                }
            }

            await Task.Delay(10); // Simular la operación async (opcional)
        }
    }
}
