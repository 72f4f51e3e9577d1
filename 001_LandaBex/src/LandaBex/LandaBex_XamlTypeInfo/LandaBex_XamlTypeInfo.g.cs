namespace LandaBex.LandaBex_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Object get_462_SeleccionarRecursoPopup_TipoRecurso(global::System.Object instance)
        {
            global::LandaBex.Views.Popups.SeleccionarRecursoPopup that = (global::LandaBex.Views.Popups.SeleccionarRecursoPopup)instance;
            return that.TipoRecurso;
        }

        private global::System.Object get_463_SubirAssetPopup_AssetSubido(global::System.Object instance)
        {
            global::LandaBex.Views.Popups.SubirAssetPopup that = (global::LandaBex.Views.Popups.SubirAssetPopup)instance;
            return that.AssetSubido;
        }

        private global::System.Object get_464_TvEdit_Nombre(global::System.Object instance)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            return that.Nombre;
        }

        private void set_464_TvEdit_Nombre(global::System.Object instance, global::System.Object Value)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            that.Nombre = (global::System.String)Value;
        }

        private global::System.Object get_465_TvEdit_Url(global::System.Object instance)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            return that.Url;
        }

        private void set_465_TvEdit_Url(global::System.Object instance, global::System.Object Value)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            that.Url = (global::System.String)Value;
        }

        private global::System.Object get_466_TvEdit_IconPath(global::System.Object instance)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            return that.IconPath;
        }

        private void set_466_TvEdit_IconPath(global::System.Object instance, global::System.Object Value)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            that.IconPath = (global::System.String)Value;
        }

        private global::System.Object get_467_TvEdit_Seccion(global::System.Object instance)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            return that.Seccion;
        }

        private void set_467_TvEdit_Seccion(global::System.Object instance, global::System.Object Value)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            that.Seccion = (global::System.String)Value;
        }

        private global::System.Object get_468_TvEdit_Secciones(global::System.Object instance)
        {
            global::LandaBex.Views.Popups.TvEdit that = (global::LandaBex.Views.Popups.TvEdit)instance;
            return that.Secciones;
        }
    }
}
