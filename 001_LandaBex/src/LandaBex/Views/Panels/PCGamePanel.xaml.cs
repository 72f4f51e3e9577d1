/*
 * Code-behind for a WinUI page that lists PC games grouped into sections. Users can add, edit,
 * delete, launch and drag games between sections, and the page shows web content in a WebView2. On
 * load it starts the WebView navigation to a configured URL, then binds the sections repeater to
 * the collection returned by PCGameHelper. Game handlers read a game name from the clicked
 * element's Tag and look it up case-insensitively across PCGameHelper.Secciones, taking the first
 * match. After a change they save through PCGameHelper and rebind the repeater. Adding a section
 * depends on state set by a hover handler, so the pointer must enter the add-section border before
 * it is tapped.
 */
using CommunityToolkit.WinUI.UI.Controls;
using LandaBex.Helpers;
using LandaBex.Models;
using LandaBex.Views.Popups;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Windows.Storage.Pickers;
using WinRT.Interop;
using Windows.Storage;
using System.IO;


namespace LandaBex.Views.Panels;

public sealed partial class PCGamePanel : Page
{
    /// <summary>
    /// Set only by AddSection_PointerEntered. MostrarCampoNuevaSeccion uses its Parent as the panel
    /// to insert the name box into. While it is still null, tapping add-section shows nothing.
    /// </summary>
    private Microsoft.UI.Xaml.Controls.Border senderAddSectionBorder;

    public PCGamePanel()
    {
        InitializeComponent();
        // WebView setup and section binding wait for Loaded rather than running in the
        // constructor.
        this.Loaded += PCGamePanel_Loaded;
    }

    /// <summary>
    /// If CargarWeb throws, the await rethrows and the sections are never bound. On success the
    /// repeater is bound only after navigation has been started.
    /// </summary>
    private async void PCGamePanel_Loaded(object sender, RoutedEventArgs e)
    {
        await CargarWeb();

        // 🔥 Cargar secciones al iniciar
        SeccionesRepeater.ItemsSource = PCGameHelper.CargarSeccionesJuegos();

    }

    /// <summary>
    /// CoreWebView2 is not usable until EnsureCoreWebView2Async completes, so registration and
    /// Navigate must follow the await.
    /// </summary>
    private async Task CargarWeb()
    {
        await PCGameWebView.EnsureCoreWebView2Async();



        // 🧠 Forzar registro en el manager global
        WebViewManager.Register(PCGameWebView);


        // 🔹 Cargar tu web local o remota
        var settings = SettingsManager.Settings;
        PCGameWebView.CoreWebView2.Navigate(settings.UrlWebDefaultSiteGames);
    }

    /// <summary>
    /// Replaces ItemsSource with a freshly loaded collection, unlike RefreshSecciones, which
    /// rebinds whatever source is already set.
    /// </summary>
    private void CargarSecciones()
    {
        ObservableCollection<SeccionJuegos> secciones = PCGameHelper.CargarSeccionesJuegos();
        SeccionesRepeater.ItemsSource = secciones;
    }

    /// <summary>
    /// Adds a game from a chosen .exe and prefills the dialog from its path. For example,
    /// C:\Games\Foo\foo.exe gives Nombre "foo" and CarpetaInstalacion "C:\Games\Foo". The picker is
    /// tied to the main window handle through InitializeWithWindow, as desktop WinUI pickers need
    /// an owner window.
    /// </summary>
    private async void AddItem_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        var picker = new FileOpenPicker();
        picker.FileTypeFilter.Add(".exe");
        var hwnd = WindowNative.GetWindowHandle(App.MainAppWindow);
        InitializeWithWindow.Initialize(picker, hwnd);

        StorageFile file = await picker.PickSingleFileAsync();
        // PickSingleFileAsync returns null when the user cancels the picker.
        if (file == null)
            return;

        var editDialog = new LandaBex.Views.Popups.PCGameEdit
        {
            RutaEjecutable = file.Path,
            CarpetaInstalacion = System.IO.Path.GetDirectoryName(file.Path),
            Nombre = System.IO.Path.GetFileNameWithoutExtension(file.Name)
        };

        // Cargar lista de secciones existentes
        var seccionesExistentes = PCGameHelper.Secciones.Select(s => s.Nombre).ToList();
        // Offers the default section first even if it does not exist yet. The match ignores case,
        // so an existing "juegos locales" prevents a duplicate entry.
        if (!seccionesExistentes.Contains("Juegos locales", StringComparer.OrdinalIgnoreCase))
            seccionesExistentes.Insert(0, "Juegos locales");

        editDialog.CargarSecciones(seccionesExistentes);

        var dialog = new ContentDialog
        {
            Title = "Añadir juego",
            Content = editDialog,
            PrimaryButtonText = "Guardar",
            CloseButtonText = "Cancelar",
            DefaultButton = ContentDialogButton.Primary,
            XamlRoot = this.XamlRoot
        };

        var result = await dialog.ShowAsync();
        // Only the primary "Guardar" button saves. Cancelling or closing the dialog discards
        // everything.
        if (result == ContentDialogResult.Primary)
        {
            var juego = new JuegoIndividual
            {
                Nombre = editDialog.Nombre?.Trim(),
                Seccion = editDialog.Seccion,
                RutaEjecutable = editDialog.RutaEjecutable,
                CarpetaInstalacion = editDialog.CarpetaInstalacion,
                IconPath = editDialog.IconPath,
                SitioWeb = editDialog.SitioWeb,
                Categoria = editDialog.Categoria,
                Argumentos = editDialog.Argumentos
            };

            // The name is trimmed first, so a whitespace-only name is rejected. Rejection only
            // logs, and the dialog has already closed, so the entered data is lost.
            if (string.IsNullOrEmpty(juego.Nombre) || string.IsNullOrEmpty(juego.RutaEjecutable))
            {
                System.Console.WriteLine("❌ Falta nombre o ejecutable.");
                return;
            }

            // A null section from the dialog falls back to "Juegos locales".
            PCGameHelper.AñadirJuego(juego, juego.Seccion ?? "Juegos locales");
            // Rebinds the current source so the new game appears without reloading sections from
            // the helper.
            RefreshSecciones(); // 🔥 método seguro tipo XAML
        }
    }
    /// <summary>
    /// Edits the first game whose name matches the menu item's Tag, ignoring case, so with
    /// duplicate names only the first one found is edited. The found object is changed in place and
    /// then saved through the helper.
    /// </summary>
    private async void EditarJuego_ContextClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuFlyoutItem menuItem || menuItem.Tag is not string nombreJuego)
            return;

        JuegoIndividual juego = PCGameHelper.Secciones
            .SelectMany(s => s.Juegos)
            .FirstOrDefault(j => string.Equals(j.Nombre, nombreJuego, StringComparison.OrdinalIgnoreCase));

        if (juego == null)
        {
            System.Console.WriteLine($"⚠️ No se encontró el juego '{nombreJuego}'.");
            return;
        }

        // Popup de edición
        var editDialog = new LandaBex.Views.Popups.PCGameEdit
        {
            Nombre = juego.Nombre,
            Seccion = juego.Seccion,
            RutaEjecutable = juego.RutaEjecutable,
            CarpetaInstalacion = juego.CarpetaInstalacion,
            IconPath = juego.IconPath,
            SitioWeb = juego.SitioWeb,
            Categoria = juego.Categoria,
            Argumentos = juego.Argumentos
        };

        // Unlike the add flow, "Juegos locales" is not inserted here. The list holds only sections
        // that already exist.
        var seccionesExistentes = PCGameHelper.Secciones.Select(s => s.Nombre).ToList();
        editDialog.CargarSecciones(seccionesExistentes);

        var dialog = new ContentDialog
        {
            Title = $"Editar juego - {juego.Nombre}",
            Content = editDialog,
            PrimaryButtonText = "Guardar cambios",
            CloseButtonText = "Cancelar",
            DefaultButton = ContentDialogButton.Primary,
            XamlRoot = this.XamlRoot
        };

        var result = await dialog.ShowAsync();
        if (result == ContentDialogResult.Primary)
        {
            // Only the name is validated when editing. Every other field is copied from the dialog
            // as is, including empty values.
            var nuevoNombre = editDialog.Nombre?.Trim();
            if (string.IsNullOrEmpty(nuevoNombre))
            {
                System.Console.WriteLine("❌ Falta nombre.");
                return;
            }
            juego.Nombre = nuevoNombre;
            juego.Seccion = editDialog.Seccion;
            juego.RutaEjecutable = editDialog.RutaEjecutable;
            juego.CarpetaInstalacion = editDialog.CarpetaInstalacion;
            juego.IconPath = editDialog.IconPath;
            juego.SitioWeb = editDialog.SitioWeb;
            juego.Categoria = editDialog.Categoria;
            juego.Argumentos = editDialog.Argumentos;

            // The edited object is already inside PCGameHelper.Secciones, so saving persists the
            // change without re-adding the game.
            PCGameHelper.GuardarCambiosPublico();
            RefreshSecciones();
            System.Console.WriteLine($"✏️ Juego '{juego.Nombre}' editado correctamente.");
        }
    }



    private void AddSection_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        Console.WriteLine("👉 Añadir Sección pulsado");
        MostrarCampoNuevaSeccion();
    }


    /// <summary>
    /// Tapping a game tile loads the game's site into the WebView. Tiles carry the game name in
    /// Tag, and lookup uses the same case-insensitive first match as the other handlers.
    /// </summary>
    private void GameItem_Tapped(object sender, TappedRoutedEventArgs e)
    {
        if (sender is Border border && border.Tag is string nombreJuego)
        {
            var juego = PCGameHelper.Secciones
                .SelectMany(s => s.Juegos)
                .FirstOrDefault(j => string.Equals(j.Nombre, nombreJuego, StringComparison.OrdinalIgnoreCase));

            if (juego is null)
            {
                System.Console.WriteLine($"⚠️ No se encontró el juego '{nombreJuego}'.");
                return;
            }

            System.Console.WriteLine($"🎮 Mostrando info de '{juego.Nombre}'");

            // Si el juego tiene una web asociada, cargarla en la WebView
            if (!string.IsNullOrEmpty(juego.SitioWeb))
            {
                try
                {
                    // The Uri constructor throws for malformed or relative text such as "example".
                    // The catch below logs that and leaves the WebView unchanged.
                    PCGameWebView.Source = new Uri(juego.SitioWeb);
                    System.Console.WriteLine($"🌐 Cargando sitio: {juego.SitioWeb}");
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine($"❌ URL inválida en '{juego.Nombre}': {ex.Message}");
                }
            }
            else
            {
                System.Console.WriteLine($"ℹ️ El juego '{juego.Nombre}' no tiene sitio web configurado.");
            }
        }
    }


    /// <summary>
    /// Launches the game's executable through the shell. WorkingDirectory is set to the install
    /// folder so relative paths used by the game resolve there.
    /// </summary>
    private void LaunchGame_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button btn && btn.Tag is string nombreJuego)
        {
            var juego = PCGameHelper.Secciones
                .SelectMany(s => s.Juegos)
                .FirstOrDefault(j => string.Equals(j.Nombre, nombreJuego, StringComparison.OrdinalIgnoreCase));

            if (juego is null)
            {
                System.Console.WriteLine($"⚠️ No se encontró el juego '{nombreJuego}'.");
                return;
            }

            // File.Exists returns false rather than throwing for a null or empty path, so a
            // missing executable path also ends here.
            if (!System.IO.File.Exists(juego.RutaEjecutable))
            {
                System.Console.WriteLine($"❌ No se encontró el ejecutable: {juego.RutaEjecutable}");
                return;
            }

            try
            {
                System.Console.WriteLine($"▶ Iniciando juego '{juego.Nombre}'...");
                // UseShellExecute lets the shell start the file. Argumentos is passed as a single
                // argument string.
                var psi = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = juego.RutaEjecutable,
                    Arguments = juego.Argumentos,
                    WorkingDirectory = juego.CarpetaInstalacion,
                    UseShellExecute = true
                };
                System.Diagnostics.Process.Start(psi);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"❌ Error al iniciar el juego '{juego.Nombre}': {ex.Message}");
            }
        }
    }


    /// <summary>
    /// Deletion is delegated to PCGameHelper using the game name from Tag.
    /// </summary>
    private void EliminarJuego_ContextClick(object sender, RoutedEventArgs e)
    {
        if (sender is MenuFlyoutItem item && item.Tag is string data)
        {
            // Eliminar juego
            PCGameHelper.EliminarJuego(data);
            System.Console.WriteLine($"🗑️ Juego eliminado: {data}");
        }
    }

    private void EliminarSeccion_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button btn && btn.Tag is string nombreSeccion)
        {
            // After deleting, CargarSecciones replaces ItemsSource with a newly loaded collection
            // rather than rebinding the old one.
            PCGameHelper.EliminarCategoria(nombreSeccion);
            CargarSecciones();
            System.Console.WriteLine($"🗑️ Sección '{nombreSeccion}' eliminada.");
        }
    }

    /// <summary>
    /// The drag payload is just the game name as text. Seccion_Drop uses that name to find the game
    /// again.
    /// </summary>
    private void GameItem_DragStarting(UIElement sender, DragStartingEventArgs args)
    {
        if (sender is Border border && border.Tag is string data)
        {
            args.Data.SetText(data);
            args.Data.RequestedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
            System.Console.WriteLine($"🎮 Iniciando arrastre: {data}");
        }
    }

    private void GameItem_DropCompleted(UIElement sender, DropCompletedEventArgs args)
    {
        System.Console.WriteLine("✅ Arrastre completado");
    }

    private void Seccion_DragOver(object sender, DragEventArgs e)
    {
        // Accepting Move is what allows the drop on this panel. The semi-transparent blue (alpha
        // 60) highlights the target section while hovering.
        e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Move;
        if (sender is StackPanel panel)
            panel.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(60, 0, 150, 255));
    }

    /// <summary>
    /// The target section comes from the panel's DataContext. The source section is the first one
    /// that contains a game with the dragged name, ignoring case. Dropping onto the game's own
    /// section removes it and adds it back at the end of the same list.
    /// </summary>
    private async void Seccion_Drop(object sender, DragEventArgs e)
    {
        try
        {
            if (sender is StackPanel panel)
                panel.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(0, 0, 0, 0));

            var data = await e.DataView.GetTextAsync();
            // Drops without text, such as other drag sources, are ignored.
            if (string.IsNullOrWhiteSpace(data)) return;

            if (sender is StackPanel stackPanel && stackPanel.DataContext is SeccionJuegos destino)
            {
                System.Console.WriteLine($"📦 Soltado '{data}' sobre sección '{destino.Nombre}'");

                // 🔎 Buscar el juego en su sección original
                var origenSeccion = PCGameHelper.Secciones
                    .FirstOrDefault(s => s.Juegos.Any(j => string.Equals(j.Nombre, data, StringComparison.OrdinalIgnoreCase)));

                var juego = origenSeccion?.Juegos.FirstOrDefault(j => string.Equals(j.Nombre, data, StringComparison.OrdinalIgnoreCase));
                if (juego != null && origenSeccion != null)
                {
                    // ❌ Quitarlo de la sección original
                    origenSeccion.Juegos.Remove(juego);

                    // ✅ Añadirlo a la nueva sección
                    juego.Seccion = destino.Nombre;
                    destino.Juegos.Add(juego);

                    PCGameHelper.GuardarCambiosPublico();
                    RefreshSecciones();

                    System.Console.WriteLine($"✅ '{juego.Nombre}' movido a sección '{destino.Nombre}'");
                }
            }
        }
        catch (Exception ex)
        {
            System.Console.WriteLine($"❌ Error en drop: {ex.Message}");
        }
    }



    /// <summary>
    /// Setting null and calling UpdateLayout makes the repeater discard its generated items.
    /// Reassigning the same source then rebuilds them, so in-place edits to existing objects become
    /// visible. When no source was set, it falls back to PCGameHelper.Secciones.
    /// </summary>
    private void RefreshSecciones()
    {
        // Guarda la referencia actual sin destruirla
        var itemsSource = SeccionesRepeater.ItemsSource;

        // Desconecta y reconecta la misma fuente (sin crear una nueva)
        SeccionesRepeater.ItemsSource = null;
        SeccionesRepeater.UpdateLayout();
        SeccionesRepeater.ItemsSource = itemsSource ?? PCGameHelper.Secciones;
    }

    /// <summary>
    /// Shows an inline text box for a new section name. Enter with a non-empty trimmed name adds
    /// the section and reloads the list. Enter with an empty name just removes the box.
    /// </summary>
    private void MostrarCampoNuevaSeccion()
    {
        if (senderAddSectionBorder?.Parent is not Panel parentPanel)
            return;

        var textBox = new TextBox
        {
            PlaceholderText = "Nombre de la nueva sección...",
            Margin = new Thickness(0, 5, 0, 5),
            MinWidth = 200
        };

        textBox.KeyDown += (s, ev) =>
        {
            if (ev.Key == Windows.System.VirtualKey.Enter)
            {
                var nombre = textBox.Text?.Trim();
                if (!string.IsNullOrEmpty(nombre))
                {
                    PCGameHelper.AñadirSeccionJuegos(nombre);
                    CargarSecciones();
                }

                // The box is removed on any Enter press, whether or not a section was added.
                parentPanel.Children.Remove(textBox);
            }
        };

        // Insertar en penúltima posición (antes del botón “+ Añadir Sección”)
        parentPanel.Children.Insert(parentPanel.Children.Count - 1, textBox);
        textBox.Focus(FocusState.Programmatic);
    }

    /// <summary>
    /// Besides the hover color, this records the hovered border so MostrarCampoNuevaSeccion knows
    /// which panel to use.
    /// </summary>
    private void AddSection_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border btn)
        {
            btn.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 60, 60, 60));
            senderAddSectionBorder = btn;
        }
    }

    private void AddSection_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        // Restores the normal background of 37,37,37. The hover color is 60,60,60.
        if (sender is Border btn) btn.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 37, 37, 37));

    }

    /// <summary>
    /// Game tiles use the same hover colors as the add buttons.
    /// </summary>
    private void Item_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border btn) btn.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 60, 60, 60));
    }

    private void Item_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border btn) btn.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 37, 37, 37));
    }

    private void AddItem_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border btn) btn.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 60, 60, 60));
    }

    private void AddItem_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (sender is Border btn) btn.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 37, 37, 37));
    }
}
