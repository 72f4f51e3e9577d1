/*
 * Lists game servers fetched through the API client. It binds every server to one repeater and
 * only the active ones that have an image to a second one. When a card is tapped or the create
 * button is clicked, it swaps what is shown in the detail area. Loading starts from the
 * constructor, and each successful load replaces _servidores, which the tap handlers search by
 * name and MostrarServidoresActivos filters. The toggle handler first puts the switch back, asks
 * for confirmation and calls the state-change helper, and only then sets the switch and reloads;
 * _ignorarToggle keeps its own IsOn changes from re-entering it.
 */
using Microsoft.UI;
using ColorHelper = Microsoft.UI.ColorHelper;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using LandaBex.Views.GamePanels;
using WinIU3_Dalletro_Launcher.Views.GamePanels;

using WinIU3_Dalletro_Launcher.Services.Api;
using WinIU3_Dalletro_Launcher.Services.Info;

using LandaBex.Domain;
using LandaBex.Helpers;
using Windows.Media.Protection.PlayReady;

#pragma warning disable 8795
namespace LandaBex.Views.Panels
{
    public sealed partial class ServersPanel : Page
    {
        /// <summary>
        /// Reads Session.EsAdmin on every access, so it follows the current session rather than the
        /// value at construction.
        /// </summary>
        public bool NoEsAdmin => !Session.EsAdmin;

        /// <summary>
        /// Each panel instance has one client with its own HttpClient, and every load on this page
        /// goes through it.
        /// </summary>
        private readonly ServidoresApiClient _api = new ServidoresApiClient(new HttpClient());
        /// <summary>
        /// Holds the last successfully loaded list. It starts empty so the tap handlers and the
        /// active filter work before the first load finishes.
        /// </summary>
        private List<ServidorSimpleDto> _servidores = new();
        /// <summary>
        /// Set around every programmatic change of ToggleSwitch.IsOn so that Servidor_Toggled
        /// ignores the Toggled event raised by that change instead of opening another dialog.
        /// </summary>
        private bool _ignorarToggle = false;
        public ServersPanel()
        {
            this.InitializeComponent();
            // Started without awaiting, so the constructor returns and the page shows before the
            // data arrives; exceptions are handled inside the method.
            CargarServidoresAsync();
        }

        private async Task CargarServidoresAsync()
        {
            try
            {
                // A null result from the cached call is treated as an empty list.
                var servidores = await _api.ObtenerServidoresSimpleConCacheAsync() ?? new List<ServidorSimpleDto>();

                // With no servers, ServersRepeater is bound to an empty list and the active area
                // shows its empty-state message, so no stale items remain.
                if (!servidores.Any())
                {
                    _servidores = new List<ServidorSimpleDto>();
                    ServersRepeater.ItemsSource = _servidores;
                    MostrarServidoresActivos();
                    return;
                }

                // Carga los iconos y las imagenes en paralelo
                var tareas = servidores.Select(async s =>
                {
                    // Within one server the icon loads before the image. Select is lazy, so
                    // Task.WhenAll enumerates it and starts all servers' lambdas before waiting,
                    // and different servers therefore load concurrently.
                    await s.CargarIconoAsync();
                    await s.CargarImagenAsync();
                });

                // Esperar a que todas las imágenes carguen
                await Task.WhenAll(tareas);

                // The shared list and the bound source are replaced only after every load task has
                // finished. If any task throws, the catch runs and the previous _servidores stays.
                _servidores = servidores;
                ServersRepeater.ItemsSource = _servidores;
                MostrarServidoresActivos();
            }
            catch (Exception ex)
            {
                // On failure only the active-servers area gets a message; ServersRepeater keeps
                // whatever source it had before.
                Console.WriteLine($"\u274C Error al cargar servidores: {ex}");
                ActiveServersScroll.Content = new StackPanel { Children =
                {
                    new TextBlock
                    {
                        Text = "No se pudieron cargar los servidores",
                        Foreground = new SolidColorBrush(Microsoft.UI.Colors.Gray),
                        FontSize = 18,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(20)
                    }
                } };
            }
        }

        private void ServerItem_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // The DataContext of the tapped element is the repeater item, so only taps on a card
            // bound to a server get through.
            if (sender is FrameworkElement element && element.DataContext is ServidorSimpleDto servidorSimple)
            {
                string nombre = servidorSimple.Nombre;

                // Buscamos el objeto completo dentro de tu lista local
                var servidorCompleto = _servidores.Where(c => c.Nombre == nombre).FirstOrDefault();

                // servidorCompleto is the first item in _servidores with the same name, or null if
                // there is none, in which case CargarGamePanel does nothing. With duplicate names
                // the first match wins.
                CargarGamePanel(nombre, servidorCompleto);
            }
        }
        private void CargarGamePanel(string nombre, ServidorSimpleDto serverInfo)
        {
            try
            {
                // A null server leaves the current detail content untouched.
                if (serverInfo == null) return;

                string namespaceName = "LandaBex.Views.GamePanels";
                // Only spaces are removed from the name, so "Burning Crusade" becomes
                // LandaBex.Views.GamePanels.BurningCrusade; any other character stays in the type
                // name.
                string typeName = $"{namespaceName}.{nombre.Replace(" ", "")}";

                // Type.GetType with a name that has no assembly qualifier looks only in the
                // calling assembly and the core library, so a matching panel must be defined in
                // this assembly.
                var viewType = Type.GetType(typeName);
                FrameworkElement panel;

                if (viewType == null)
                {
                    Console.WriteLine($"⚠️ No se encontró el panel '{nombre}', cargando DefaultGamePanel...");
                    panel = new DefaultGamePanel(serverInfo);
                }
                else
                {
                    // The found type is built with its parameterless constructor, so unlike
                    // DefaultGamePanel it gets no server data. A type without such a constructor
                    // throws and lands in the catch, which falls back to DefaultGamePanel.
                    var viewInstance = Activator.CreateInstance(viewType);

                    // Esto permite usar tanto Page como UserControl
                    if (viewInstance is FrameworkElement fe)
                    {
                        panel = fe;
                    }
                    else
                    {
                        Console.WriteLine($"❌ El tipo '{viewType.Name}' no es un FrameworkElement válido, usando DefaultGamePanel...");
                        panel = new DefaultGamePanel(serverInfo);
                    }
                }

                // Mostrar en el panel principal
                ServerDetailPanel.Children.Clear();
                // Clearing first keeps exactly one panel in the detail area.
                ServerDetailPanel.Children.Add(panel);
                Console.WriteLine($"✅ GamePanel cargado: {panel.GetType().Name}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ Error al cargar GamePanel: {ex.Message}");
                ServerDetailPanel.Children.Clear();
                // Any error here, including a null name or a throwing panel constructor, ends with
                // DefaultGamePanel for the same server, which is non-null because the null case
                // returned earlier.
                ServerDetailPanel.Children.Add(new DefaultGamePanel(serverInfo));
            }
        }

        private void CrearServidor_Click(object sender, RoutedEventArgs e)
        {
            CargarCreateServerPanel();
        }

        private void CargarCreateServerPanel()
        {
            // Each click replaces whatever panel was showing with a new create form.
            ServerDetailPanel.Children.Clear();

            // Crear el panel (página o control)
            var createPanel = new CreateServerPanel();

            // Agregar al panel de detalle
            ServerDetailPanel.Children.Add(createPanel);
        }

        /// <summary>
        /// Matches by case-insensitive substring in the dictionary's enumeration order. Every key
        /// maps to VistaInicial and so does the fallback, so any input returns that type; a null
        /// server counts as an empty name.
        /// </summary>
        private static Type GetPageTypeFor(ServidorSimpleDto servidor)
        {
            var nombre = servidor?.Nombre ?? string.Empty;
            var mapping = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
            {
                { "minecraft",   typeof(VistaInicial) },
                { "burning crusade",   typeof(VistaInicial) },
                { "valheim",   typeof(VistaInicial) },
                { "ark",   typeof(VistaInicial) }

            };
            foreach (var kvp in mapping)
                if (nombre.Contains(kvp.Key, StringComparison.OrdinalIgnoreCase)) return kvp.Value;
            return typeof(VistaInicial);
        }

        /// <summary>
        /// Builds the detail view in code: a 420x230 image from IconPath, the name, an
        /// active/inactive line and a launch button, added in that order. servidor must be non-null
        /// and IconPath must be an absolute URI, or the Uri constructor throws.
        /// </summary>
        private void MostrarDetalleServidor(ServidorSimpleDto servidor)
        {
            ServerDetailPanel.Children.Clear();

            // Imagen grande
            var img = new Image
            {
                Width = 420,
                Height = 230,
                Stretch = Microsoft.UI.Xaml.Media.Stretch.UniformToFill,
                Source = new BitmapImage(new Uri(servidor.IconPath))
            };

            // Nombre y estado
            var title = new TextBlock
            {
                Text = servidor.Nombre,
                FontSize = 28,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush(Colors.White),
                Margin = new Thickness(0, 15, 0, 5)
            };

            var estado = new TextBlock
            {
                Text = servidor.EstaActivo ? "\uD83D\uDFE2 Servidor activo" : "\uD83D\uDD34 Servidor inactivo",
                Foreground = new SolidColorBrush(servidor.EstaActivo ? Colors.LightGreen : Colors.IndianRed),
                FontSize = 16
            };

            var botonLanzar = new Microsoft.UI.Xaml.Controls.Button
            {
                Content = $"Iniciar {servidor.Nombre}",
                Background = new SolidColorBrush(ColorHelper.FromArgb(255, 34, 177, 76)),
                Foreground = new SolidColorBrush(Colors.White),
                Height = 45,
                Width = 280,
                CornerRadius = new CornerRadius(6),
                Margin = new Thickness(0, 20, 0, 0)
            };
            // The lambda captures this server object, so the button launches the server that was
            // shown when the view was built.
            botonLanzar.Click += (s, e) => LanzarServidor(servidor);

            ServerDetailPanel.Children.Add(img);
            ServerDetailPanel.Children.Add(title);
            ServerDetailPanel.Children.Add(estado);
            ServerDetailPanel.Children.Add(botonLanzar);
        }

        private void MostrarServidoresActivos()
        {
            // An active server with an empty ImagePath is left out of this strip but still appears
            // in ServersRepeater.
            var activos = _servidores
                .Where(s => s.EstaActivo && !string.IsNullOrEmpty(s.ImagePath))
                .ToList();

            if (activos.Count == 0)
            {
                ActiveServersScroll.Content = new StackPanel { Children =
                {
                    new TextBlock
                    {
                        Text = "No hay servidores activos actualmente",
                        Foreground = new SolidColorBrush(Microsoft.UI.Colors.Gray),
                        FontSize = 18,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Margin = new Thickness(20)
                    }
                } };
            }
            else
            {
                // ActiveServersRepeater is put back as the scroll content because the empty-state
                // and error paths replace it with a StackPanel.
                ActiveServersScroll.Content = ActiveServersRepeater;
                ActiveServersRepeater.ItemsSource = activos;
            }
        }

        private void ActiveServer_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (sender is Grid g)
            {
                // Named parts are looked up in the hovered Grid's name scope. Each step is skipped
                // if its part is missing or its RenderTransform is not a ScaleTransform.
                var card = g.FindName("Card") as Border;
                var shadow = g.FindName("Shadow") as Border;

                if (card?.RenderTransform is ScaleTransform st1)
                {
                    // Card and shadow grow by 5% together and the shadow's alpha rises from 34 to
                    // 80; PointerExited reverses both.
                    st1.ScaleX = 1.05;
                    st1.ScaleY = 1.05;
                }

                if (shadow?.RenderTransform is ScaleTransform st2)
                {
                    st2.ScaleX = 1.05;
                    st2.ScaleY = 1.05;
                }

                if (shadow != null)
                    shadow.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(80, 0, 0, 0));
            }
        }

        private void ActiveServer_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (sender is Grid g)
            {
                var card = g.FindName("Card") as Border;
                var shadow = g.FindName("Shadow") as Border;

                if (card?.RenderTransform is ScaleTransform st1)
                {
                    st1.ScaleX = 1.0;
                    st1.ScaleY = 1.0;
                }

                if (shadow?.RenderTransform is ScaleTransform st2)
                {
                    st2.ScaleX = 1.0;
                    st2.ScaleY = 1.0;
                }

                if (shadow != null)
                    shadow.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(34, 0, 0, 0));
            }
        }

        private void ActiveServer_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Same lookup as ServerItem_Tapped, but for cards in the active-servers strip.
            if (sender is FrameworkElement element && element.DataContext is ServidorSimpleDto servidorSimple)
            {
                string nombre = servidorSimple.Nombre;

                // Buscamos el objeto completo dentro de tu lista local
                var servidorCompleto = _servidores.Where(c => c.Nombre == nombre).FirstOrDefault();

                CargarGamePanel(nombre, servidorCompleto);
            }
        }

        private async void Servidor_Toggled(object sender, RoutedEventArgs e)
        {
            // Skips Toggled events caused by this handler's own IsOn assignments.
            if (_ignorarToggle)
                return;

            try
            {
                if (sender is not ToggleSwitch toggle || toggle.DataContext is not ServidorSimpleDto servidor)
                    return;

                // ✅ Comprobar si el usuario es admin
                if (!Session.EsAdmin)
                {
                    // Bloquear cambio visual y salir
                    _ignorarToggle = true;
                    // For non-admins the switch is flipped back, and the flag stops that flip from
                    // re-entering this handler.
                    toggle.IsOn = !toggle.IsOn;
                    _ignorarToggle = false;


                    return;
                }

                // Toggled fires after IsOn has changed, so IsOn already holds the requested state;
                // switching on gives nuevoEstado true and estadoPrevio false.
                bool nuevoEstado = toggle.IsOn;
                bool estadoPrevio = !nuevoEstado;

                _ignorarToggle = true;
                // The switch shows its old state until the helper confirms the change, so a
                // cancelled dialog or a failed call needs no rollback.
                toggle.IsOn = estadoPrevio;
                _ignorarToggle = false;

                // Disabling blocks further toggles while the dialog and the request are pending;
                // the finally block enables it again.
                toggle.IsEnabled = false; // ← Desactiva visualmente

                // Cancel is the default button, so pressing Enter closes the dialog without
                // changing anything.
                var dialog = new ContentDialog
                {
                    Title = nuevoEstado ? "Arrancar servidor" : "Detener servidor",
                    Content = nuevoEstado
                        ? $"¿Seguro que quieres arrancar el servidor \"{servidor.Nombre}\"?"
                        : $"¿Seguro que quieres detener el servidor \"{servidor.Nombre}\"?",
                    PrimaryButtonText = "Confirmar",
                    SecondaryButtonText = "Cancelar",
                    DefaultButton = ContentDialogButton.Secondary,
                    XamlRoot = this.XamlRoot
                };

                var result = await dialog.ShowAsync();

                if (result == ContentDialogResult.Primary)
                {
                    // Only a true result moves the switch and updates the item; false leaves both
                    // as they were.
                    bool cambiado = await ServerConfigHelper.CambiarEstadoServidorAsync(servidor.Id, nuevoEstado);

                    if (cambiado)
                    {
                        _ignorarToggle = true;
                        toggle.IsOn = nuevoEstado;
                        _ignorarToggle = false;

                        // EstaActivo is updated locally so the item is correct until the reload
                        // replaces the list.
                        servidor.EstaActivo = nuevoEstado;
                        await Task.Delay(2000);
                        // After a two-second pause the list is fetched again without awaiting, so
                        // the finally block runs before that reload completes.
                        CargarServidoresAsync();
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors from the dialog or the request are only logged, and the switch keeps the
                // state it was last set to.
                Console.WriteLine($"❌ Error: {ex.Message}");
            }
            finally
            {
                // Reactiva el toggle pase lo que pase
                if (sender is ToggleSwitch t)
                    t.IsEnabled = true;
            }
        }

        private void ServerBorder_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Changes the Color of the existing brush in place; if Background is not a
            // SolidColorBrush, nothing happens.
            if (sender is Border border && border.Background is SolidColorBrush brush)
                brush.Color = Windows.UI.Color.FromArgb(255, 46, 46, 46); // hover
        }

        private void ServerBorder_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            // Sets back the resting shade, slightly darker than the hover one (37 against 46 per
            // channel).
            if (sender is Border border && border.Background is SolidColorBrush brush)
                brush.Color = Windows.UI.Color.FromArgb(255, 37, 37, 37); // normal
        }

        private void LanzarServidor(ServidorSimpleDto servidor)
        {
            var dialog = new ContentDialog
            {
                Title = "Lanzamiento",
                Content = $"Aquí lanzarías {servidor.Nombre}.",
                PrimaryButtonText = "Aceptar",
                XamlRoot = this.XamlRoot
            };
            // ShowAsync is not awaited, so the method returns while the dialog is still open.
            dialog.ShowAsync();
        }
    }
}
#pragma warning restore 8795
