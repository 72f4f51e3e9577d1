/*
 * Drives a page that checks the local TBC client install and shows the signed-in user's characters
 * from a MaNGOS server in an editable grid. The constructor runs the install check, which sets
 * Estado and restyles the start button, and then begins loading characters. The start button later
 * switches on that same Estado to download the client, install translations or launch. Character
 * loading first checks for an account and shows an account-creation panel if there is none;
 * otherwise it fetches the characters and then each one's gold. Grid edits are sent back per
 * column, and SOAP replies are reduced to their result text.
 */
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Helpers.Juegos.Warcraft;
using LandaBex.Services.Api;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using WinIU3_Dalletro_Launcher.Domain.Entities;
using WinIU3_Dalletro_Launcher.Services.Info;
using Windows.UI;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace LandaBex.Views.GamePanels
{
    public sealed partial class BurningCrusade : Page
    {
        /// <summary>
        /// One API client for the page's lifetime, shared by character loading, account creation
        /// and grid edits.
        /// </summary>
        private MangosApiClient _client;

        public BurningCrusade()
        {
            InitializeComponent();
            _client = new MangosApiClient();
            // ComprobarInstalacion contains no await, so it finishes synchronously inside this
            // call and Estado is set before CargarPersonajes starts; CargarPersonajes runs until
            // its first await and the rest completes later.
            ComprobarInstalacion().GetAwaiter();
            CargarPersonajes();
        }

        /// <summary>
        /// Both fields are set by ComprobarInstalacion and read by BT_Iniciar_Click, so the install
        /// check must have run before the button does anything useful.
        /// </summary>
        private WoWTBCLauncherHelper wowHelper;
        private WoWTBCLauncherHelper.EstadoWoW Estado;

        private async Task ComprobarInstalacion()
        {
            // A new helper is created on every check and replaces the previous one; it receives
            // the info label, the progress bar and this page's dispatcher.
            wowHelper = new WoWTBCLauncherHelper(LB_Info, PB_Instalacion, DispatcherQueue);
            Estado = wowHelper.ObtenerEstado();

            // Each state sets the caption, background and info text to match what a click will do;
            // the checkbox is shown only for the translation state, collapsed when complete, and
            // left as it is when nothing is installed.
            switch (Estado)
            {
                case WoWTBCLauncherHelper.EstadoWoW.NoInstalado:
                    BT_Iniciar.Content = "Instalar WoW TBC";
                    BT_Iniciar.Background = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
                    LB_Info.Text = "⚠️ WoW No instalado.";
                    break;

                case WoWTBCLauncherHelper.EstadoWoW.FaltaTraduccion:
                    BT_Iniciar.Content = "Instalar Traducciones";
                    BT_Iniciar.Background = new SolidColorBrush(Color.FromArgb(255, 253, 126, 20));
                    LB_Info.Text = "⚠️ WoW TBC Le falta el contenido en Español.";
                    Ck_Traducciones.Visibility = Visibility.Visible;
                    // The checkbox starts checked so a click installs translations; unchecking it
                    // makes the same click launch the game instead.
                    Ck_Traducciones.IsChecked = true;
                    break;

                case WoWTBCLauncherHelper.EstadoWoW.InstaladoCompleto:
                    BT_Iniciar.Content = "Iniciar WoW";
                    BT_Iniciar.Background = new SolidColorBrush(Color.FromArgb(255, 40, 167, 69));
                    LB_Info.Text = "🎮 WoW TBC Instalado correctamente.";
                    Ck_Traducciones.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private async Task CargarPersonajes()
        {
            try
            {
                // The session gamertag doubles as the MaNGOS account name, and every server call
                // in this method and in BT_CrearCuenta_Click uses it.
                TB_Usuario.Text = Session.Usuario.Gamertag;

                // 1️⃣ Comprobar si el usuario existe en la base de datos de Mangos
                var usuarioMangosExiste = await _client.ComprobarCuentaAsync(Session.Usuario.Gamertag);

                if (!usuarioMangosExiste)
                {
                    LB_Info.Text = "⚠️ No tienes una cuenta vinculada en el servidor Mangos.";
                    // Clearing the grid matters on reloads, where rows from an earlier result
                    // would otherwise stay visible.
                    DG_Personajes.ItemsSource = null;

                    // Mostrar el panel de creación de cuenta
                    CreateLoginPanel.Visibility = Visibility.Visible;
                    return; // evitamos seguir
                }

                CreateLoginPanel.Visibility = Visibility.Collapsed;

                // 2️⃣ Si existe la cuenta, obtenemos los personajes
                var personajes = await _client.ObtenerPersonajesCuentaAsync(Session.Usuario.Gamertag);
                // A null list and an empty list are treated alike and leave the grid empty.
                if (personajes == null || personajes.Count == 0)
                {
                    LB_Info.Text = "⚠️ No se encontraron personajes en tu cuenta.";
                    DG_Personajes.ItemsSource = null;
                    return;
                }

                // 3️⃣ Obtenemos el oro de cada personaje
                var personajesConOro = new List<CharacterDto>();
                // Gold is fetched one character at a time; a failure for one character only marks
                // that row, so the others still load. A null reply becomes "0g 0s 0c".
                foreach (var pj in personajes)
                {
                    string oro;
                    try
                    {
                        oro = (await _client.ObtenerDineroPersonajeAsync((uint)pj.Guid)) ?? "0g 0s 0c";
                    }
                    catch
                    {
                        oro = "❌ Error al obtener oro";
                    }

                    // The with expression produces a copy with oro replaced, so the objects
                    // returned by the API keep their original values.
                    personajesConOro.Add(pj with { oro = oro });
                }

                // 4️⃣ Mostramos todo en el DataGrid
                DG_Personajes.ItemsSource = personajesConOro;

                LB_Info.Text = $"✅ Se cargaron {personajesConOro.Count} personajes correctamente.";
            }
            catch (Exception ex)
            {
                // Any failure in the account check or character fetch only updates the label; the
                // grid keeps whatever it showed before.
                LB_Info.Text = $"❌ Error al cargar personajes: {ex.Message}";
            }
        }

        /// <summary>
        /// Creates the account from the gamertag and the password box, then reloads; if the account
        /// check then passes, the reload hides the creation panel.
        /// </summary>
        private async void BT_CrearCuenta_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LB_Info.Text = "⚙️ Creando tu cuenta en el servidor Mangos...";
                await _client.CrearCuentaMangos(Session.Usuario.Gamertag, PB_Password.Password);
                await CargarPersonajes();
            }
            catch (Exception ex)
            {
                LB_Info.Text = $"❌ Error al crear la cuenta: {ex.Message}";
            }
        }

        /// <summary>
        /// The handler is async void so it can await server calls; no caller can observe its
        /// exceptions, so they are caught here and shown in the label.
        /// </summary>
        private async void DG_Personajes_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // 🔹 Solo actuar cuando termina de editar
                if (e.EditAction != DataGridEditAction.Commit)
                    return;

                // 🔹 Obtener el personaje de la fila actual
                if (e.Row.DataContext is not CharacterDto personaje)
                    return;

                var editedElement = e.EditingElement;
                // Only TextBox editors are handled; an edit through any other editor type sends no
                // request.
                if (editedElement is TextBox tb)
                {
                    string nuevoValor = tb.Text.Trim();

                    // 🔹 Detectar qué columna se editó
                    switch (e.Column.Header as string)
                    {
                        case "Nombre":
                            LB_Info.Text = $"✏️ Cambiando nombre de {personaje.Name}...";
                            string resNombre = await _client.CambiarNombreAsync(personaje.Name);
                            LB_Info.Text = $"✅ Nombre actualizado: {resNombre}";
                            break;

                        case "Nivel":
                            if (int.TryParse(nuevoValor, out int nuevoNivel))
                            {
                                // Only values above 70 are rejected. The edited text is put back
                                // to the current level through the dispatcher, which runs that
                                // reset after this handler returns.
                                if (nuevoNivel > 70)
                                {
                                    LB_Info.Text = "❌ Nivel no válido (máximo 70).";
                                    DispatcherQueue.TryEnqueue(() =>
                                    {
                                        if (e.EditingElement is TextBox textBox)
                                            textBox.Text = personaje.Level.ToString();
                                    });
                                    return;
                                }

                                LB_Info.Text = $"⚙️ Subiendo nivel de {personaje.Name}...";
                                string resNivel = await _client.SubirNivelAsync(personaje.Name, nuevoNivel);
                                // The raw reply goes through LimpiarRespuestaMangos so the label
                                // shows only the SOAP result text.
                                LB_Info.Text = "✅ " + LimpiarRespuestaMangos(resNivel);
                            }
                            else
                            {
                                LB_Info.Text = "❌ Nivel no válido (debe ser un número).";
                            }
                            break;

                        case "Monedero":
                            // Example: "12g 5s 3c" becomes "12 5 3", and its first token "12"
                            // gives oroNuevo = 12. Only the first number is sent, and text that
                            // does not start with digits fails TryParse.
                            string oroTexto = nuevoValor.Replace("g", "").Replace("s", "").Replace("c", "").Trim();
                            if (int.TryParse(oroTexto.Split(' ')[0], out int oroNuevo))
                            {
                                LB_Info.Text = $"💰 Actualizando oro de {personaje.Name}...";
                                bool ok = await _client.ActualizarOroAsync((int)personaje.Guid, oroNuevo);
                                LB_Info.Text = ok ? "✅ Oro actualizado." : "❌ Error al actualizar oro.";
                            }
                            else
                            {
                                LB_Info.Text = "❌ Formato de oro no válido.";
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LB_Info.Text = $"❌ Error al actualizar personaje: {ex.Message}";
            }
        }

        private async void BT_Iniciar_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the Estado from the most recent check. In the translation state the checkbox
            // decides between installing and launching.
            switch (Estado)
            {
                case WoWTBCLauncherHelper.EstadoWoW.NoInstalado:
                    // After the download the state is checked again, so the caption and colour
                    // reflect the new install.
                    await wowHelper.DescargarClienteAsync();
                    ComprobarInstalacion();
                    break;

                case WoWTBCLauncherHelper.EstadoWoW.FaltaTraduccion:
                    // Si el checkbox está marcado, instalar traducción
                    if (Ck_Traducciones.IsChecked == true)
                    {
                        await wowHelper.DescargarTraduccionAsync();
                        await ComprobarInstalacion();
                    }
                    else
                    {
                        wowHelper.LanzarWoW();
                    }
                    break;

                case WoWTBCLauncherHelper.EstadoWoW.InstaladoCompleto:
                    // Ejecutar WoW.exe
                    wowHelper.LanzarWoW();
                    // Re-checking after launch refreshes the button and label from the current
                    // files.
                    await ComprobarInstalacion();
                    break;
            }

            // The selected character is only written to the console; it is not passed to the
            // launch.
            if (DG_Personajes.SelectedItem is CharacterDto pj)
                Console.WriteLine("🎮 Iniciando World of Warcraft TBC con el personaje: " + pj.Name);
            else
                Console.WriteLine("⚠️ Selecciona un personaje antes de iniciar.");
        }

        /// <summary>
        /// Limpia la respuesta de SOAP recibida desde MaNGOS.
        /// - Convierte entidades HTML (&lt;, &#10;, etc.)
        /// - Extrae el mensaje útil del elemento result
        /// </summary>
        /// <param name="responseJson">Respuesta en formato JSON desde MaNGOS</param>
        /// <returns>Mensaje limpio y comprensible</returns>
        private static string LimpiarRespuestaMangos(string responseJson)
        {
            try
            {
                // Expects a JSON object whose values are all strings; a non-string value makes
                // deserialization throw, and the catch then returns the input unchanged.
                var data = JsonSerializer.Deserialize<Dictionary<string, string>>(responseJson);
                // Example: {"response":"<Envelope><Body><result> Done
                // </result></Body></Envelope>"} yields "Done". The first element whose local name
                // is result matches whatever its namespace, and a reply without one returns the
                // whole JSON.
                if (data == null || !data.TryGetValue("response", out var rawXml))
                    return responseJson;

                // Parsear el XML interno
                var xml = XDocument.Parse(rawXml);

                // Buscar en todos los elementos los que tengan el nombre "result"
                var resultNode = xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "result");

                // Extraer valor limpio
                var mensaje = resultNode?.Value?.Trim() ?? responseJson;

                // Convertir entidades HTML como &lt; o &gt;
                return WebUtility.HtmlDecode(mensaje);
            }
            catch
            {
                // Si algo falla, devolver la respuesta original
                return responseJson;
            }
        }

        /// <summary>
        /// Only restyles the button and label; Estado is unchanged, so a click still takes the
        /// FaltaTraduccion branch, where the checked box means install.
        /// </summary>
        private void Ck_Traducciones_Checked(object sender, RoutedEventArgs e)
        {
            BT_Iniciar.Content = "Instalar Traducciones";
            BT_Iniciar.Background = new SolidColorBrush(Color.FromArgb(255, 253, 126, 20));
            LB_Info.Text = "⚠️ WoW TBC Le falta el contenido en Español.";
        }

        /// <summary>
        /// Shows the launch caption; with Estado still FaltaTraduccion and the box unchecked, a
        /// click launches the game without installing translations.
        /// </summary>
        private void Ck_Traducciones_Unchecked(object sender, RoutedEventArgs e)
        {
            BT_Iniciar.Content = "Iniciar WoW";
            BT_Iniciar.Background = new SolidColorBrush(Color.FromArgb(255, 40, 167, 69));
            LB_Info.Text = "🎮 WoW TBC Instalado correctamente.";
        }
    }

    public class PersonajeDto
    {
        public int Guid { get; set; }          // Identificador interno del personaje
        public int Nivel { get; set; }          // Nivel actual del personaje
        public string Nombre { get; set; } = "";    // Nombre del personaje
        public string Raza { get; set; } = "";      // Raza del personaje
        public string Clase { get; set; } = "";     // Clase del personaje
        public string Oro { get; set; } = "";       // Cantidad de oro (en formato "Xg Ys Zc")
    }
}
