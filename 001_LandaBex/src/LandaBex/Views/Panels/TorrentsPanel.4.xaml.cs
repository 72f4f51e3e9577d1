/*
 * Builds the torrents panel's views in code: it binds the page's text blocks and item repeaters to
 * the panel's own properties, and turns each download or category into a small element tree bound
 * to that item. Every binding comes from ItemBinding with an explicit Source, so it resolves
 * against the given object whatever DataContext the element inherits. Values that change while a
 * download runs use one-way bindings and follow the item's change notifications. Cover, title
 * and category fields are read once, when the view is built.
 */
using System.ComponentModel;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;

using LandaBex.Models;

namespace LandaBex.Views.Panels
{
    public sealed partial class TorrentsPanel : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Enlaza los textos de página y las listas de comunidad, archivo y top torrents con el panel.
        /// </summary>
        private void BindPageLayout(
            TextBlock pageInfoText,
            ItemsRepeater archivosRepeater,
            TextBlock archiveStatusText,
            ItemsRepeater archiveOrgRepeater,
            TextBlock topPageInfoText,
            ItemsRepeater topTorrentsRepeater)
        {
            // All six bindings use the page itself as their source. They refresh only when the
            // page raises PropertyChanged for these exact property names, so a replaced collection
            // is not shown until that event fires.
            pageInfoText.SetBinding(TextBlock.TextProperty, ItemBinding(this, nameof(PageInfoText), BindingMode.OneWay));
            archivosRepeater.SetBinding(ItemsRepeater.ItemsSourceProperty, ItemBinding(this, nameof(Archivos), BindingMode.OneWay));
            archiveStatusText.SetBinding(TextBlock.TextProperty, ItemBinding(this, nameof(ArchiveStatusText), BindingMode.OneWay));
            archiveOrgRepeater.SetBinding(ItemsRepeater.ItemsSourceProperty, ItemBinding(this, nameof(ArchiveOrgResults), BindingMode.OneWay));
            topPageInfoText.SetBinding(TextBlock.TextProperty, ItemBinding(this, nameof(TopPageInfoText), BindingMode.OneWay));
            topTorrentsRepeater.SetBinding(ItemsRepeater.ItemsSourceProperty, ItemBinding(this, nameof(TopTorrents), BindingMode.OneWay));
        }

        /// <summary>
        /// Crea la vista de un torrent descargado con su progreso, velocidad, peers, seeds y botón de acción.
        /// </summary>
        private Border CreateDescargaItem(TorrentDownload descarga)
        {
            var imagen = new Image();
            imagen.SetBinding(Image.SourceProperty, ItemBinding(descarga, nameof(TorrentDownload.Image), BindingMode.OneTime));

            var titulo = new TextBlock();
            titulo.SetBinding(TextBlock.TextProperty, ItemBinding(descarga, nameof(TorrentDownload.Title), BindingMode.OneTime));

            // The button carries the download as its DataContext, so code that handles the button
            // can get back the item it belongs to.
            var accion = new Button { DataContext = descarga };
            accion.SetBinding(Control.IsEnabledProperty, ItemBinding(descarga, nameof(TorrentDownload.AccionEnabled), BindingMode.OneWay));
            // The background is bound one way, so a later change to AccionColor recolors
            // the button, just as its label and enabled state keep following the item.
            accion.SetBinding(Control.BackgroundProperty, ItemBinding(descarga, nameof(TorrentDownload.AccionColor), BindingMode.OneWay));
            accion.SetBinding(ContentControl.ContentProperty, ItemBinding(descarga, nameof(TorrentDownload.AccionLabel), BindingMode.OneWay));

            var estado = new TextBlock();
            // Speed and state description are two runs in one TextBlock. No separator is added
            // here, so any spacing between them comes from the values themselves.
            estado.Inlines.Add(CreateRun(descarga, nameof(TorrentDownload.DownloadSpeed)));
            estado.Inlines.Add(CreateRun(descarga, nameof(TorrentDownload.EstadoDescripcion)));

            var progreso = new ProgressBar();
            progreso.SetBinding(RangeBase.ValueProperty, ItemBinding(descarga, nameof(TorrentDownload.Progress), BindingMode.OneWay));

            var porcentaje = new Run();
            // A second binding to Progress is needed because this one carries a converter, while
            // the bar's own binding passes the raw value.
            var porcentajeBinding = ItemBinding(descarga, nameof(TorrentDownload.Progress), BindingMode.OneWay);
            porcentajeBinding.Converter = LookupConverter("PercentageConverter");
            BindingOperations.SetBinding(porcentaje, Run.TextProperty, porcentajeBinding);

            var detalles = new TextBlock();
            detalles.Inlines.Add(porcentaje);
            detalles.Inlines.Add(CreateRun(descarga, nameof(TorrentDownload.TimeRemaining)));
            detalles.Inlines.Add(CreateRun(descarga, nameof(TorrentDownload.Peers)));
            detalles.Inlines.Add(CreateRun(descarga, nameof(TorrentDownload.Seeds)));

            var contenido = new StackPanel();
            contenido.Children.Add(imagen);
            contenido.Children.Add(titulo);
            contenido.Children.Add(estado);
            contenido.Children.Add(progreso);
            contenido.Children.Add(detalles);
            contenido.Children.Add(accion);

            // The Border also carries the download as its DataContext, so whatever receives this
            // view can recover its item.
            return new Border { DataContext = descarga, Child = contenido };
        }

        /// <summary>
        /// Crea la vista de una categoría de torrents descargados con su icono y nombre.
        /// </summary>
        private StackPanel CreateCategoriaItem(TorrentCategory categoria)
        {
            // Every category binding is one time, so a renamed or recolored category shows the
            // change only in a newly built view.
            var icono = new FontIcon();
            icono.SetBinding(FontIcon.GlyphProperty, ItemBinding(categoria, nameof(TorrentCategory.IconGlyph), BindingMode.OneTime));
            icono.SetBinding(IconElement.ForegroundProperty, ItemBinding(categoria, nameof(TorrentCategory.IconColor), BindingMode.OneTime));

            var nombre = new TextBlock();
            nombre.SetBinding(TextBlock.TextProperty, ItemBinding(categoria, nameof(TorrentCategory.Name), BindingMode.OneTime));

            var panel = new StackPanel();
            panel.Children.Add(icono);
            panel.Children.Add(nombre);
            return panel;
        }

        /// <summary>
        /// Run is not a FrameworkElement and has no SetBinding method, so the binding is attached
        /// through BindingOperations.
        /// </summary>
        private static Run CreateRun(object source, string path)
        {
            var run = new Run();
            BindingOperations.SetBinding(run, Run.TextProperty, ItemBinding(source, path, BindingMode.OneWay));
            return run;
        }

        private static Binding ItemBinding(object source, string path, BindingMode mode)
        {
            return new Binding { Source = source, Path = new PropertyPath(path), Mode = mode };
        }

        private IValueConverter LookupConverter(string key)
        {
            // The page's resources are checked first, so a converter defined on the page takes
            // precedence over an application one with the same key. The cast fails if the resource
            // found is not an IValueConverter.
            return (IValueConverter)(Resources.ContainsKey(key) ? Resources[key] : Application.Current.Resources[key]);
        }
    }
}
