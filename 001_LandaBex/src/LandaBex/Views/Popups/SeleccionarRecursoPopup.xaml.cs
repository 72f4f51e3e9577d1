/*
 * Shows a dialog that lists server resources passed in by the caller and lets the user pick one.
 * The constructor fills the list and sets the title and hint text from the resource type. It also
 * hooks the primary button, which copies the selected item into RecursoSeleccionado or keeps the
 * dialog open with a warning when nothing is selected. RecursoSeleccionado stays null until that
 * button succeeds.
 */
using LandaBex.Domain;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using System.Collections.Generic;


namespace LandaBex.Views.Popups
{
    public sealed partial class SeleccionarRecursoPopup : ContentDialog
    {
        public ServerResourceDto RecursoSeleccionado { get; private set; }
        public ServerResourceType TipoRecurso { get; }

        public SeleccionarRecursoPopup(
            ServerResourceType tipoRecurso,
            IEnumerable<ServerResourceDto> recursos,
            Microsoft.UI.Xaml.XamlRoot xamlRoot)
        {
            this.InitializeComponent();
            TipoRecurso = tipoRecurso;
            // WinUI 3 needs a XamlRoot on a ContentDialog before it can be shown, so the caller's
            // root is assigned here.
            this.XamlRoot = xamlRoot;

            // The items are bound as given, and only ServerResourceDto items can be accepted by
            // the cast in OnPrimaryButtonClick.
            LV_Recursos.ItemsSource = recursos;

            ConfigurarSegunTipo();
            this.PrimaryButtonClick += OnPrimaryButtonClick;
        }

        private void ConfigurarSegunTipo()
        {
            // Any other type value leaves the Title and TB_Info text from the XAML unchanged.
            switch (TipoRecurso)
            {
                case ServerResourceType.Icon:
                    Title = "Seleccionar icono del servidor";
                    TB_Info.Text = "Selecciona un icono existente (.ico)";
                    break;

                case ServerResourceType.Image:
                    Title = "Seleccionar imagen del servidor";
                    TB_Info.Text = "Selecciona una imagen existente";
                    break;

                case ServerResourceType.Cover:
                    Title = "Seleccionar Portada del servidor";
                    TB_Info.Text = "Selecciona una Portada existente";
                    break;
            }
        }

        private void OnPrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // The "as" cast yields null both when nothing is selected and when the item is not a
            // ServerResourceDto, and both cases are refused below.
            var seleccionado = LV_Recursos.SelectedItem as ServerResourceDto;

            if (seleccionado == null)
            {
                // Cancelling keeps the dialog open, so the user can select an item and press
                // again.
                args.Cancel = true;
                TB_Info.Text = "Debes seleccionar un recurso";
                return;
            }

            RecursoSeleccionado = seleccionado;
        }
    }
}
