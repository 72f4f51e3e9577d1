/*
 * Ventana del panel Calmezo: se abre sin bordes en la pantalla elegida para el panel y muestra los
 * botones superiores del mazo; al pulsar uno se ven sus hijos, y al pulsar un hijo CalmezoService lo
 * ejecuta (juego de Steam o Epic, sonido, archivo). El botón de la esquina muestra u oculta el launcher.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LandaBex.Models.Calmezo;
using LandaBex.Services.Calmezo;
using LandaBex.Services.Monitors;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LandaBex.Views.Calmezo
{
    public sealed partial class CalmezoPanelWindow : Window
    {
        /// <summary>
        /// Keeps a static list of open panel windows so that CloseAllPanels can close them
        /// together. Each constructor adds its window to the list, and the Closed handler removes
        /// it. The constructor binds the deck to the top-button grid and shows the first button's
        /// children. ShowPanel must then be called to remove the frame, size the window and
        /// activate it. Clicking a top button swaps the children grid's source, and clicking a
        /// child passes it to this window's CalmezoService for execution.
        /// </summary>
        private static readonly List<CalmezoPanelWindow> _panelesAbiertos = new();

        private readonly ObservableCollection<CalmezoTopButtonViewModel> _deck;
        private readonly MonitorInfo? _monitor;
        private readonly CalmezoService _calmezoService = new();

        public CalmezoPanelWindow(ObservableCollection<CalmezoTopButtonViewModel> deck, MonitorInfo? monitor)
        {
            InitializeComponent();

            _deck = deck ?? new ObservableCollection<CalmezoTopButtonViewModel>();
            _monitor = monitor;
            Title = "Calmezo";

            // A missing setting falls back to 86. A value of zero or less leaves the TamanoIcono
            // resource unchanged.
            int tamano = SettingsManager.Settings?.CalmezoIconSize ?? 86;
            if (tamano > 0)
                RootGrid.Resources["TamanoIcono"] = (double)tamano;

            GV_TopButtons.ItemsSource = _deck;
            // With an empty deck FirstOrDefault gives null, which clears both the selection and
            // the children grid.
            MostrarHijos(_deck.FirstOrDefault());

            _panelesAbiertos.Add(this);
            Closed += (s, e) => _panelesAbiertos.Remove(this);
        }

        public void ShowPanel()
        {
            if (AppWindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.SetBorderAndTitleBar(false, false);
                presenter.IsResizable = false;
            }

            // Without a monitor the panel opens as an ordinary 1024x600 window.
            if (_monitor != null)
                AppWindow.MoveAndResize(_monitor.Bounds);
            else
                AppWindow.Resize(new global::Windows.Graphics.SizeInt32(1024, 600));

            Activate();
        }

        public static void CloseAllPanels()
        {
            // The loop runs over a copy, because the Closed handler removes windows from
            // _panelesAbiertos.
            foreach (CalmezoPanelWindow panel in _panelesAbiertos.ToList())
                panel.Close();

            _panelesAbiertos.Clear();
        }

        private void MostrarHijos(CalmezoTopButtonViewModel? boton)
        {
            GV_TopButtons.SelectedItem = boton;
            GV_Children.ItemsSource = boton?.Children;
        }

        private void TopButton_ItemClick(object sender, ItemClickEventArgs e)
        {
            MostrarHijos(e.ClickedItem as CalmezoTopButtonViewModel);
        }

        private void Child_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is CalmezoButtonViewModel hijo)
                _calmezoService.Execute(hijo);
        }

        private void BT_Launcher_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Instance?.ToggleLauncherVisibilityFromCalmezo();
        }
    }
}
