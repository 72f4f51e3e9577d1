/*
 * Page for one game server that shows a background image, the server's config files as tabs with
 * an admin-only editor, and the server log with search and clearing. LoadServerConfig builds one
 * tab per file. Selecting a tab fills the editor from _contenidoCache, or downloads the file's
 * content into that cache first. Edits are written back into the cached DTO, and saving sends that
 * DTO. The log loads the first time the Logs tab is selected, and _cargandoLog keeps loads from
 * overlapping; next and previous search share _buscarIndiceActual.
 */
using LandaBex.Domain;
using LandaBex.Helpers;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using WinIU3_Dalletro_Launcher.Services.Info;
using static System.Net.Mime.MediaTypeNames;

namespace WinIU3_Dalletro_Launcher.Views.GamePanels
{
    public sealed partial class DefaultGamePanel : Page
    {
        private readonly ServidorSimpleDto _servidor;
        public bool IsReadOnly => false;
        /// <summary>
        /// IsReadOnly is fixed at false, so this is true exactly when the session user is an admin.
        /// </summary>
        public bool IsEditable => !IsReadOnly && Session.EsAdmin;
        /// <summary>
        /// Keyed by config file Id; each cached DTO's Contenido is overwritten as the user types,
        /// so it holds unsaved edits too.
        /// </summary>
        private Dictionary<int, ServidorConfigContenidoDto> _contenidoCache = new();
        /// <summary>
        /// File whose content the editor shows; it is checked after a download to detect a tab
        /// change made while waiting.
        /// </summary>
        private ServidorConfigArchivoDto _configActual;
        private List<ServidorConfigArchivoDto> _configs;
        /// <summary>
        /// Set after the first load triggered by the Logs tab, so later visits to that tab reuse
        /// the shown text; the reload button loads again.
        /// </summary>
        private bool _logCargado = false;
        /// <summary>
        /// Raw log text from the last load, kept apart from the editor text, which may show a
        /// placeholder message instead.
        /// </summary>
        private string _logCache;
        private bool _cargandoLog = false;
        /// <summary>
        /// Start index of the last search match, or -1 when there is none, so the next search
        /// begins at the top.
        /// </summary>
        int _buscarIndiceActual = -1;

        public DefaultGamePanel(ServidorSimpleDto servidor)
        {
            InitializeComponent();
            _servidor = servidor;
            CargarDatosServidor();

            // Both loads are started and not awaited, so the constructor returns while they
            // continue.
            LoadServerConfig();
        }

        private async Task LoadServerConfig()
        {
            if (!Session.EsAdmin)
            {
                TB_ConfigEditor.Text = "⛔ Solo los administradores pueden ver la configuración.";
                TB_ConfigEditor.IsReadOnly = true;
                BT_GuardarConfig.Visibility = Visibility.Collapsed;
                return;
            }

            // The editor stays read-only with save hidden until a tab selection applies that
            // file's Editable flag.
            TB_ConfigEditor.Text = string.Empty;
            TB_ConfigEditor.IsReadOnly = true;
            BT_GuardarConfig.Visibility = Visibility.Collapsed;

            var filesconfig = await ServerConfigHelper.ObtenerConfigsAsync(_servidor.Id.ToString());

            if (filesconfig == null || filesconfig.Count == 0)
            {
                TB_ConfigEditor.Text = "ℹ️ Este servidor no tiene archivos de configuración.";
                return;
            }

            // ?? Limpiar pestañas existentes
            TV_ConfigFiles.TabItems.Clear();

            // ?? Crear una pestańa por cada archivo de configuración
            foreach (var file in filesconfig)
            {
                var tab = new TabViewItem
                {
                    Header = file.Nombre,
                    Tag = file
                };

                TV_ConfigFiles.TabItems.Add(tab);
            }

            // Selecting the first tab raises TV_ConfigFiles_SelectionChanged, which shows or
            // downloads that file's content.
            TV_ConfigFiles.SelectedIndex = 0;
        }


        private async void TV_ConfigFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not TabView tabView) return;
            if (tabView.SelectedItem is not TabViewItem tab) return;

            // The Tag holds the DTO assigned when LoadServerConfig built the tab.
            var cfg = (ServidorConfigArchivoDto)tab.Tag;
            _configActual = cfg;

            // ?? CACHE
            if (_contenidoCache.TryGetValue(cfg.Id, out var contenido))
            {
                TB_ConfigEditor.Text = contenido.Contenido;
                TB_ConfigEditor.IsReadOnly = !cfg.Editable;
                BT_GuardarConfig.Visibility =
                    cfg.Editable ? Visibility.Visible : Visibility.Collapsed;
                return;
            }

            // ?? DESCARGAR
            var dto = await ServerConfigHelper.ObtenerContenidoAsync(cfg.Id);
            // A failed download leaves the editor showing whatever it had before.
            if (dto == null) return;

            _contenidoCache[cfg.Id] = dto;
            // If the user picked another tab during the download, the content stays cached but the
            // editor is left for the newer selection.
            if (_configActual != cfg) return;

            TB_ConfigEditor.Text = dto.Contenido;
            TB_ConfigEditor.IsReadOnly = !cfg.Editable;
            BT_GuardarConfig.Visibility =
                cfg.Editable ? Visibility.Visible : Visibility.Collapsed;
        }

        private async void TV_Main_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not TabView tabView) return;
            if (tabView.SelectedItem is not TabViewItem tab) return;

            var header = tab.Header?.ToString();

            // This must match the Logs tab header text exactly, because the tab is identified only
            // by its header.
            if (header == "Logs")
            {
                if (!_logCargado)
                {
                    await CargarLogServidorAsync();
                    // The flag is set even when the load fails, because CargarLogServidorAsync
                    // catches its own errors; the reload button is then the way to retry.
                    _logCargado = true;
                }
            }
        }

        private void TB_ConfigEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_configActual == null) return;

            // Setting Text from the cache in the selection handler also fires this event, which
            // writes the same content back harmlessly.
            if (_contenidoCache.TryGetValue(_configActual.Id, out var dto))
                dto.Contenido = TB_ConfigEditor.Text;
        }

        private async void BT_GuardarConfig_Click(object sender, RoutedEventArgs e)
        {
            if (_configActual == null) return;

            // Only files whose content has been loaded can be saved, and what is sent is the
            // edited text kept in the cache.
            if (!_contenidoCache.TryGetValue(_configActual.Id, out var dto)) return;
            var ok = await ServerConfigHelper.GuardarContenidoAsync(dto);

            if (ok)
            {
                // The confirmation shows for one second; a failed save leaves the label unchanged.
                BT_GuardarConfig.Content = "✔ Guardado";
                await Task.Delay(1000);
                BT_GuardarConfig.Content = "Guardar cambios";
            }
        }


        private async void CargarDatosServidor()
        {
            try
            {
                await _servidor.CargarImagenAsync();

                // The image name is the server name without spaces, in lowercase, so "Mi Juego"
                // becomes "mijuego.png".
                var imagegame = new BitmapImage(new Uri("https://games-portal.example/images/juegos/" + _servidor.Nombre.Replace(" ", "").ToLower() + ".png"));

                if (imagegame != null)
                    BackgroundImageControl.Source = imagegame;
                else BackgroundImageControl.Source = new BitmapImage(new Uri("ms-appx:///Assets/GameBackgrounds/default.jpg"));
            }

            catch (Exception)
            {

            }
        }
        private async Task CargarLogServidorAsync()
        {
            if (_cargandoLog)
                return;

            // The flag is cleared in finally, so an error cannot leave later loads blocked.
            _cargandoLog = true;

            try
            {
                TB_ServerLog.Text = "⏳ Cargando log...";
                BT_LimpiarLog.IsEnabled = false;

                // Control values are read here on the UI thread, because UI elements must not be
                // touched inside Task.Run.
                bool usarUltimasLineas = CB_UsarUltimasLineas.IsChecked == true;

                // A line count of zero or less falls back to 200, so 0 asks for the last 200
                // lines.
                int lineas = (int?)NB_LineasLog.Value ?? 200;
                if (lineas <= 0) lineas = 200;

                string log = await Task.Run(async () =>
                {
                    if (usarUltimasLineas)
                    {
                        return await ServerConfigHelper.ObtenerLogAsync(
                            _servidor.Id,
                            lineas
                        );
                    }

                    return await ServerConfigHelper.ObtenerLogAsync(_servidor.Id);
                });

                // A blank log is shown as a message, while _logCache keeps the raw value.
                TB_ServerLog.Text = string.IsNullOrWhiteSpace(log)
                    ? "ℹ️ El log está vacío."
                    : log;

                _logCache = log;

                // The caret moves to the end of the text, where the newest log lines are.
                TB_ServerLog.SelectionStart = TB_ServerLog.Text.Length;
                TB_ServerLog.SelectionLength = 0;
                TB_ServerLog.Focus(FocusState.Programmatic);

                BT_LimpiarLog.Visibility =
                    Session.EsAdmin
                        ? Visibility.Visible
                        : Visibility.Collapsed;
            }

            catch (Exception ex)
            {
                TB_ServerLog.Text = "❌ Error al cargar el log:\n" + ex.Message;
            }
            finally
            {
                BT_LimpiarLog.IsEnabled = true;
                _cargandoLog = false;
            }
        }

        private void BuscarEnLog()
        {
            var texto = TB_ServerLog.Text;
            var buscar = TB_BuscarLog.Text;

            if (string.IsNullOrWhiteSpace(texto) ||
                string.IsNullOrWhiteSpace(buscar))
                return;

            // The search continues after the previous match. For example, in "abcabc" with "bc",
            // the first search finds index 1, and the next starts at 1+2=3 and finds 4.
            int inicio = _buscarIndiceActual < 0
                ? 0
                : _buscarIndiceActual + buscar.Length;

            // A start index past the end is reset to 0 here, so IndexOf does not throw.
            if (inicio > texto.Length)
                inicio = 0;

            int encontrado = texto.IndexOf(
                buscar,
                inicio,
                StringComparison.OrdinalIgnoreCase
            );

            // When nothing remains after the start index, the search wraps to the top. In the
            // example, starting at 6 finds nothing, then searching from 0 finds 1 again.
            if (encontrado < 0 && inicio > 0)
                encontrado = texto.IndexOf(buscar, 0, StringComparison.OrdinalIgnoreCase);

            if (encontrado < 0)
            {
                _buscarIndiceActual = -1;
                return;
            }

            _buscarIndiceActual = encontrado;

            TB_ServerLog.Focus(FocusState.Programmatic);
            TB_ServerLog.Select(encontrado, buscar.Length);
        }

        private void TB_BuscarLog_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A new search term restarts the search from the top of the log.
            _buscarIndiceActual = -1;
        }

        private void BT_BuscarSiguiente_Click(object sender, RoutedEventArgs e)
        {
            BuscarEnLog();
        }

        private void BT_BuscarAnterior_Click(object sender, RoutedEventArgs e)
        {
            var texto = TB_ServerLog.Text;
            var buscar = TB_BuscarLog.Text;

            if (string.IsNullOrWhiteSpace(texto) ||
                string.IsNullOrWhiteSpace(buscar))
                return;

            // The backward search ends one character before the current match. In "abcabc" with
            // the match at 4, it searches up to index 3 and finds 1. A match at 0 or no match
            // skips to the last occurrence, so the search wraps from the top to the bottom.
            int encontrado = _buscarIndiceActual > 0
                ? texto.LastIndexOf(buscar, Math.Min(_buscarIndiceActual - 1, texto.Length - 1), StringComparison.OrdinalIgnoreCase)
                : -1;

            if (encontrado < 0)
                encontrado = texto.LastIndexOf(buscar, StringComparison.OrdinalIgnoreCase);

            if (encontrado < 0)
            {
                _buscarIndiceActual = -1;
                return;
            }

            _buscarIndiceActual = encontrado;

            TB_ServerLog.Focus(FocusState.Programmatic);
            TB_ServerLog.Select(encontrado, buscar.Length);
        }

        private async void BT_LimpiarLog_Click(object sender, RoutedEventArgs e)
        {
            if (!Session.EsAdmin)
                return;

            var dialog = new ContentDialog
            {
                Title = "Confirmar limpieza del log",
                Content = "¿Seguro que quieres borrar el contenido del log?\nEsta acción no se puede deshacer.",
                PrimaryButtonText = "Sí, borrar",
                SecondaryButtonText = "Cancelar",
                DefaultButton = ContentDialogButton.Secondary,
                XamlRoot = this.XamlRoot
            };

            var result = await dialog.ShowAsync();
            // Secondary is the default button, so pressing Enter cancels the clearing.
            if (result != ContentDialogResult.Primary)
                return;

            await ServerConfigHelper.LimpiarLogAsync(_servidor.Id);
            TB_ServerLog.Text = "🧹 Log limpiado.";
            // The cached raw log is emptied so that it matches the cleared log.
            _logCache = string.Empty;
        }

        private async void BT_RecargarLog_Click(object sender, RoutedEventArgs e)
        {
            if (_cargandoLog)
                return;
            _cargandoLog = false;
            _logCache = "";
            // The reload uses the same loader as the Logs tab, including its line-count settings.
            await CargarLogServidorAsync();
        }
    }
}
