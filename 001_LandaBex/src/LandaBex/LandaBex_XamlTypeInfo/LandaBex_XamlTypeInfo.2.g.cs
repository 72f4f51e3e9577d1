    #pragma warning disable 1591
namespace LandaBex.LandaBex_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
                private object get_258_TreeViewNode_Depth(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeViewNode that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.Depth;
        }
                private object get_259_TreeViewNode_HasChildren(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeViewNode that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.HasChildren;
        }
                private object get_260_TreeViewNode_HasUnrealizedChildren(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeViewNode that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.HasUnrealizedChildren;
        }
                private void set_260_TreeViewNode_HasUnrealizedChildren(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.TreeViewNode that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            that.HasUnrealizedChildren = (bool)Value;
        }
                private object get_261_TreeViewNode_IsExpanded(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeViewNode that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.IsExpanded;
        }
                private void set_261_TreeViewNode_IsExpanded(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.TreeViewNode that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            that.IsExpanded = (bool)Value;
        }
                private object get_262_TreeViewNode_Parent(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeViewNode that = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)instance;
            return that.Parent;
        }
                private object get_263_TreeView_SelectedItem(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeView that = (global::Microsoft.UI.Xaml.Controls.TreeView)instance;
            return that.SelectedItem;
        }
                private void set_263_TreeView_SelectedItem(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.TreeView that = (global::Microsoft.UI.Xaml.Controls.TreeView)instance;
            that.SelectedItem = (object)Value;
        }
                private object get_264_TreeView_SelectedItems(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeView that = (global::Microsoft.UI.Xaml.Controls.TreeView)instance;
            return (global::System.Collections.Generic.IList<object>)that.SelectedItems;
        }
                private object get_265_TreeView_SelectedNode(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeView that = (global::Microsoft.UI.Xaml.Controls.TreeView)instance;
            return that.SelectedNode;
        }
                private void set_265_TreeView_SelectedNode(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.TreeView that = (global::Microsoft.UI.Xaml.Controls.TreeView)instance;
            that.SelectedNode = (global::Microsoft.UI.Xaml.Controls.TreeViewNode)Value;
        }
                private object get_266_TreeView_SelectedNodes(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.TreeView that = (global::Microsoft.UI.Xaml.Controls.TreeView)instance;
            return that.SelectedNodes;
        }
                private object get_267_CreateServerPanel_NuevoServidor(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.NuevoServidor;
        }
                private object get_268_CreateServerPanel_ImagenesEncontradas(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.ImagenesEncontradas;
        }
                private object get_269_CreateServerPanel_RamasSteamComunes(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.RamasSteamComunes;
        }
                private object get_270_CreateServerPanel_ArbolArchivos(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.ArbolArchivos;
        }
                private object get_271_FileTreeNodeDto_Name(object instance)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            return that.Name;
        }
                private void set_271_FileTreeNodeDto_Name(object instance, object Value)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            that.Name = (string)Value;
        }
                private object get_272_FileTreeNodeDto_FullPath(object instance)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            return that.FullPath;
        }
                private void set_272_FileTreeNodeDto_FullPath(object instance, object Value)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            that.FullPath = (string)Value;
        }
                private object get_273_FileTreeNodeDto_IsDirectory(object instance)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            return that.IsDirectory;
        }
                private void set_273_FileTreeNodeDto_IsDirectory(object instance, object Value)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            that.IsDirectory = (bool)Value;
        }
                private object get_274_FileTreeNodeDto_EsConfigurable(object instance)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            return that.EsConfigurable;
        }
                private void set_274_FileTreeNodeDto_EsConfigurable(object instance, object Value)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            that.EsConfigurable = (bool)Value;
        }
                private object get_275_FileTreeNodeDto_Children(object instance)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            return that.Children;
        }
                private void set_275_FileTreeNodeDto_Children(object instance, object Value)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            that.Children = (global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Domain.FileTreeNodeDto>)Value;
        }
                private object get_276_FileTreeNodeDto_Extension(object instance)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            return that.Extension;
        }
                private object get_277_FileTreeNodeDto_EsArchivoConfigurable(object instance)
        {
            global::LandaBex.Domain.FileTreeNodeDto that = (global::LandaBex.Domain.FileTreeNodeDto)instance;
            return that.EsArchivoConfigurable;
        }
                private object get_278_CreateServerPanel_ImagenPreview(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.ImagenPreview;
        }
                private void set_278_CreateServerPanel_ImagenPreview(object instance, object Value)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            that.ImagenPreview = (global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage)Value;
        }
                private object get_279_CreateServerPanel_Servidores(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.Servidores;
        }
                private object get_280_ServidorResumenDto_id(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.id;
        }
                private void set_280_ServidorResumenDto_id(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.id = (string)Value;
        }
                private object get_281_ServidorResumenDto_nombre(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.nombre;
        }
                private void set_281_ServidorResumenDto_nombre(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.nombre = (string)Value;
        }
                private object get_282_ServidorResumenDto_localpath(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.localpath;
        }
                private void set_282_ServidorResumenDto_localpath(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.localpath = (string)Value;
        }
                private object get_283_ServidorResumenDto_nombreEjecutable(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.nombreEjecutable;
        }
                private void set_283_ServidorResumenDto_nombreEjecutable(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.nombreEjecutable = (string)Value;
        }
                private object get_284_ServidorResumenDto_operativo(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.operativo;
        }
                private void set_284_ServidorResumenDto_operativo(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.operativo = (int)Value;
        }
                private object get_285_ServidorResumenDto_urlimage(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.urlimage;
        }
                private void set_285_ServidorResumenDto_urlimage(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.urlimage = (string)Value;
        }
                private object get_286_ServidorResumenDto_infoserver(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.infoserver;
        }
                private void set_286_ServidorResumenDto_infoserver(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.infoserver = (string)Value;
        }
                private object get_287_ServidorResumenDto_urlconection(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.urlconection;
        }
                private void set_287_ServidorResumenDto_urlconection(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.urlconection = (string)Value;
        }
                private object get_288_ServidorResumenDto_servidorescol(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.servidorescol;
        }
                private void set_288_ServidorResumenDto_servidorescol(object instance, object Value)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            that.servidorescol = (string)Value;
        }
                private object get_289_ServidorResumenDto_EstadoTexto(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.EstadoTexto;
        }
                private object get_290_ServidorResumenDto_FondoFila(object instance)
        {
            global::LandaBex.Domain.ServidorResumenDto that = (global::LandaBex.Domain.ServidorResumenDto)instance;
            return that.FondoFila;
        }
                private object get_291_CreateServerPanel_SteamAppResults(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.SteamAppResults;
        }
                private object get_292_SteamAppComboItem_AppId(object instance)
        {
            global::LandaBex.Models.Steam.SteamAppComboItem that = (global::LandaBex.Models.Steam.SteamAppComboItem)instance;
            return that.AppId;
        }
                private void set_292_SteamAppComboItem_AppId(object instance, object Value)
        {
            global::LandaBex.Models.Steam.SteamAppComboItem that = (global::LandaBex.Models.Steam.SteamAppComboItem)instance;
            that.AppId = (int)Value;
        }
                private object get_293_SteamAppComboItem_Name(object instance)
        {
            global::LandaBex.Models.Steam.SteamAppComboItem that = (global::LandaBex.Models.Steam.SteamAppComboItem)instance;
            return that.Name;
        }
                private void set_293_SteamAppComboItem_Name(object instance, object Value)
        {
            global::LandaBex.Models.Steam.SteamAppComboItem that = (global::LandaBex.Models.Steam.SteamAppComboItem)instance;
            that.Name = (string)Value;
        }
                private object get_294_SteamAppComboItem_Display(object instance)
        {
            global::LandaBex.Models.Steam.SteamAppComboItem that = (global::LandaBex.Models.Steam.SteamAppComboItem)instance;
            return that.Display;
        }
                private object get_295_CreateServerPanel_EstadoPreparacionTexto(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.EstadoPreparacionTexto;
        }
                private void set_295_CreateServerPanel_EstadoPreparacionTexto(object instance, object Value)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            that.EstadoPreparacionTexto = (string)Value;
        }
                private object get_296_CreateServerPanel_EstadoPreparacionColor(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.EstadoPreparacionColor;
        }
                private void set_296_CreateServerPanel_EstadoPreparacionColor(object instance, object Value)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            that.EstadoPreparacionColor = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }
                private object get_297_CreateServerPanel_ServidorSeleccionado(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.ServidorSeleccionado;
        }
                private void set_297_CreateServerPanel_ServidorSeleccionado(object instance, object Value)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            that.ServidorSeleccionado = (global::LandaBex.Domain.ServidorResumenDto)Value;
        }
                private object get_298_CreateServerPanel_ArchivoSeleccionado(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.ArchivoSeleccionado;
        }
                private void set_298_CreateServerPanel_ArchivoSeleccionado(object instance, object Value)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            that.ArchivoSeleccionado = (global::LandaBex.Domain.FileTreeNodeDto)Value;
        }
                private object get_299_CreateServerPanel_RutaArchivoSeleccionado(object instance)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            return that.RutaArchivoSeleccionado;
        }
                private void set_299_CreateServerPanel_RutaArchivoSeleccionado(object instance, object Value)
        {
            global::LandaBex.Views.Panels.CreateServerPanel that = (global::LandaBex.Views.Panels.CreateServerPanel)instance;
            that.RutaArchivoSeleccionado = (string)Value;
        }
                private object get_300_WebView2_CanGoBack(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.CanGoBack;
        }
                private void set_300_WebView2_CanGoBack(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            that.CanGoBack = (bool)Value;
        }
                private object get_301_WebView2_CanGoForward(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.CanGoForward;
        }
                private void set_301_WebView2_CanGoForward(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            that.CanGoForward = (bool)Value;
        }
                private object get_302_WebView2_CoreWebView2(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.CoreWebView2;
        }
                private object get_303_WebView2_DefaultBackgroundColor(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.DefaultBackgroundColor;
        }
                private void set_303_WebView2_DefaultBackgroundColor(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            that.DefaultBackgroundColor = (global::Windows.UI.Color)Value;
        }
                private object get_304_WebView2_Source(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.Source;
        }
                private void set_304_WebView2_Source(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            that.Source = (global::System.Uri)Value;
        }
                private object get_305_EpicGamesPanel_JuegosEpic(object instance)
        {
            global::LandaBex.Views.Panels.EpicGamesPanel that = (global::LandaBex.Views.Panels.EpicGamesPanel)instance;
            return that.JuegosEpic;
        }
                private object get_306_EpicGameViewModel_Nombre(object instance)
        {
            global::LandaBex.Models.EpicGameViewModel that = (global::LandaBex.Models.EpicGameViewModel)instance;
            return that.Nombre;
        }
                private void set_306_EpicGameViewModel_Nombre(object instance, object Value)
        {
            global::LandaBex.Models.EpicGameViewModel that = (global::LandaBex.Models.EpicGameViewModel)instance;
            that.Nombre = (string)Value;
        }
                private object get_307_EpicGameViewModel_RutaExe(object instance)
        {
            global::LandaBex.Models.EpicGameViewModel that = (global::LandaBex.Models.EpicGameViewModel)instance;
            return that.RutaExe;
        }
                private void set_307_EpicGameViewModel_RutaExe(object instance, object Value)
        {
            global::LandaBex.Models.EpicGameViewModel that = (global::LandaBex.Models.EpicGameViewModel)instance;
            that.RutaExe = (string)Value;
        }
                private object get_308_EpicGameViewModel_Icono(object instance)
        {
            global::LandaBex.Models.EpicGameViewModel that = (global::LandaBex.Models.EpicGameViewModel)instance;
            return that.Icono;
        }
                private void set_308_EpicGameViewModel_Icono(object instance, object Value)
        {
            global::LandaBex.Models.EpicGameViewModel that = (global::LandaBex.Models.EpicGameViewModel)instance;
            that.Icono = (global::System.Drawing.Image)Value;
        }
                private object get_309_ServersPanel_NoEsAdmin(object instance)
        {
            global::LandaBex.Views.Panels.ServersPanel that = (global::LandaBex.Views.Panels.ServersPanel)instance;
            return that.NoEsAdmin;
        }
                private object get_310_TorrentsPanel_Archivos(object instance)
        {
            global::LandaBex.Views.Panels.TorrentsPanel that = (global::LandaBex.Views.Panels.TorrentsPanel)instance;
            return that.Archivos;
        }
                private void set_310_TorrentsPanel_Archivos(object instance, object Value)
        {
            global::LandaBex.Views.Panels.TorrentsPanel that = (global::LandaBex.Views.Panels.TorrentsPanel)instance;
            that.Archivos = (global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem>)Value;
        }
                private object get_311_CommunityDownloadItem_IsExpanded(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.IsExpanded;
        }
                private void set_311_CommunityDownloadItem_IsExpanded(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.IsExpanded = (bool)Value;
        }
                private object get_312_CommunityDownloadItem_Descripcion(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.Descripcion;
        }
                private void set_312_CommunityDownloadItem_Descripcion(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.Descripcion = (string)Value;
        }
                private object get_313_CommunityDownloadItem_VideoUrl(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.VideoUrl;
        }
                private void set_313_CommunityDownloadItem_VideoUrl(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.VideoUrl = (string)Value;
        }
                private object get_314_CommunityDownloadItem_TieneVariantes(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.TieneVariantes;
        }
                private void set_314_CommunityDownloadItem_TieneVariantes(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.TieneVariantes = (bool)Value;
        }
                private object get_315_CommunityDownloadItem_YaExiste(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.YaExiste;
        }
                private void set_315_CommunityDownloadItem_YaExiste(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.YaExiste = (bool)Value;
        }
                private object get_316_CommunityDownloadItem_VistaConImagen(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.VistaConImagen;
        }
                private void set_316_CommunityDownloadItem_VistaConImagen(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.VistaConImagen = (bool)Value;
        }
                private object get_317_CommunityDownloadItem_VistaIcono(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.VistaIcono;
        }
                private void set_317_CommunityDownloadItem_VistaIcono(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.VistaIcono = (bool)Value;
        }
                private object get_318_CommunityDownloadItem_Id(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.Id;
        }
                private void set_318_CommunityDownloadItem_Id(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.Id = (int)Value;
        }
                private object get_319_CommunityDownloadItem_Titulo(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.Titulo;
        }
                private void set_319_CommunityDownloadItem_Titulo(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.Titulo = (string)Value;
        }
                private object get_320_CommunityDownloadItem_Categoria(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.Categoria;
        }
                private void set_320_CommunityDownloadItem_Categoria(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.Categoria = (string)Value;
        }
                private object get_321_CommunityDownloadItem_NombreOriginal(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.NombreOriginal;
        }
                private void set_321_CommunityDownloadItem_NombreOriginal(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.NombreOriginal = (string)Value;
        }
                private object get_322_CommunityDownloadItem_CreadoEn(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.CreadoEn;
        }
                private void set_322_CommunityDownloadItem_CreadoEn(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.CreadoEn = (global::System.DateTime)Value;
        }
                private object get_323_CommunityDownloadItem_Imagen(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.Imagen;
        }
                private void set_323_CommunityDownloadItem_Imagen(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.Imagen = (global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage)Value;
        }
                private object get_324_CommunityDownloadItem_IsLoading(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.IsLoading;
        }
                private void set_324_CommunityDownloadItem_IsLoading(object instance, object Value)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            that.IsLoading = (bool)Value;
        }
                private object get_325_CommunityDownloadItem_Añadido(object instance)
        {
            global::LandaBex.Models.CommunityDownloadItem that = (global::LandaBex.Models.CommunityDownloadItem)instance;
            return that.Añadido;
        }
    }
}
