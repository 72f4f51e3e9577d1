#pragma warning disable 1591

namespace LandaBex.LandaBex_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders is null)
                {
                    global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> otherProviders = new()
                    {
                        new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider(),
                        new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_DataGrid_XamlTypeInfo.XamlMetaDataProvider(),
                        new global::WinUIEx.WinUIEx_XamlTypeInfo.XamlMetaDataProvider()
                    };
                    _otherProviders = otherProviders;
                }
                return _otherProviders;
            }
        }
        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType partialTypeMatch = null;
            foreach (var provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(typeName);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        partialTypeMatch = xamlType;
                    }
                }
            }
            return partialTypeMatch;
        }
        private global::Microsoft.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Microsoft.UI.Xaml.Markup.IXamlType partialTypeMatch = null;
            foreach (var provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(type);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        partialTypeMatch = xamlType;
                    }
                }
            }
            return partialTypeMatch;
        }
        private object get_0_XamlControlsResources_UseCompactResources(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.XamlControlsResources that = (global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance;
            return that.UseCompactResources;
        }
        private void set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.XamlControlsResources that = (global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance;
            that.UseCompactResources = (global::System.Boolean)Value;
        }
        private object get_1_WindowEx_WindowContent(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.WindowContent;
        }
        private void set_1_WindowEx_WindowContent(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.WindowContent = (global::System.Object)Value;
        }
        private object get_2_WindowEx_Width(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.Width;
        }
        private void set_2_WindowEx_Width(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.Width = (global::System.Double)Value;
        }
        private object get_3_WindowEx_Height(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.Height;
        }
        private void set_3_WindowEx_Height(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.Height = (global::System.Double)Value;
        }
        private object get_4_WindowEx_Title(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.Title;
        }
        private void set_4_WindowEx_Title(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.Title = (global::System.String)Value;
        }
        private object get_5_WindowEx_AppWindow(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.AppWindow;
        }
        private object get_6_WindowEx_TaskBarIcon(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.TaskBarIcon;
        }
        private void set_6_WindowEx_TaskBarIcon(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.TaskBarIcon = (global::WinUIEx.Icon)Value;
        }
        private object get_7_WindowEx_PersistenceId(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.PersistenceId;
        }
        private void set_7_WindowEx_PersistenceId(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.PersistenceId = (global::System.String)Value;
        }
        private object get_8_WindowEx_IsTitleBarVisible(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.IsTitleBarVisible;
        }
        private void set_8_WindowEx_IsTitleBarVisible(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.IsTitleBarVisible = (global::System.Boolean)Value;
        }
        private object get_9_WindowEx_IsMinimizable(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.IsMinimizable;
        }
        private void set_9_WindowEx_IsMinimizable(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.IsMinimizable = (global::System.Boolean)Value;
        }
        private object get_10_WindowEx_IsMaximizable(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.IsMaximizable;
        }
        private void set_10_WindowEx_IsMaximizable(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.IsMaximizable = (global::System.Boolean)Value;
        }
        private object get_11_WindowEx_IsResizable(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.IsResizable;
        }
        private void set_11_WindowEx_IsResizable(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.IsResizable = (global::System.Boolean)Value;
        }
        private object get_12_WindowEx_IsVisibleInTray(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.IsVisibleInTray;
        }
        private void set_12_WindowEx_IsVisibleInTray(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.IsVisibleInTray = (global::System.Boolean)Value;
        }
        private object get_13_WindowEx_WindowState(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.WindowState;
        }
        private void set_13_WindowEx_WindowState(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.WindowState = (global::WinUIEx.WindowState)Value;
        }
        private object get_14_WindowEx_IsShownInSwitchers(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.IsShownInSwitchers;
        }
        private void set_14_WindowEx_IsShownInSwitchers(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.IsShownInSwitchers = (global::System.Boolean)Value;
        }
        private object get_15_WindowEx_IsAlwaysOnTop(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.IsAlwaysOnTop;
        }
        private void set_15_WindowEx_IsAlwaysOnTop(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.IsAlwaysOnTop = (global::System.Boolean)Value;
        }
        private object get_16_WindowEx_Presenter(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.Presenter;
        }
        private object get_17_WindowEx_PresenterKind(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.PresenterKind;
        }
        private void set_17_WindowEx_PresenterKind(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.PresenterKind = (global::Microsoft.UI.Windowing.AppWindowPresenterKind)Value;
        }
        private object get_18_WindowEx_MinWidth(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.MinWidth;
        }
        private void set_18_WindowEx_MinWidth(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.MinWidth = (global::System.Double)Value;
        }
        private object get_19_WindowEx_MinHeight(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.MinHeight;
        }
        private void set_19_WindowEx_MinHeight(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.MinHeight = (global::System.Double)Value;
        }
        private object get_20_WindowEx_MaxWidth(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.MaxWidth;
        }
        private void set_20_WindowEx_MaxWidth(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.MaxWidth = (global::System.Double)Value;
        }
        private object get_21_WindowEx_MaxHeight(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.MaxHeight;
        }
        private void set_21_WindowEx_MaxHeight(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.MaxHeight = (global::System.Double)Value;
        }
        private object get_22_WindowEx_Backdrop(object instance)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            return that.Backdrop;
        }
        private void set_22_WindowEx_Backdrop(object instance, object Value)
        {
            global::WinUIEx.WindowEx that = (global::WinUIEx.WindowEx)instance;
            that.Backdrop = (global::WinUIEx.SystemBackdrop)Value;
        }
        private object get_23_MainWindow_VoipPanel(object instance)
        {
            global::LandaBex.MainWindow that = (global::LandaBex.MainWindow)instance;
            return that.VoipPanel;
        }
        private object get_24_GoogleConfirmDialog_GamerTag(object instance)
        {
            global::WinIU3_Dalletro_Launcher.Views.Dialogs.GoogleConfirmDialog that = (global::WinIU3_Dalletro_Launcher.Views.Dialogs.GoogleConfirmDialog)instance;
            return that.GamerTag;
        }
        private object get_25_GoogleConfirmDialog_ImagenSeleccionadaBase64(object instance)
        {
            global::WinIU3_Dalletro_Launcher.Views.Dialogs.GoogleConfirmDialog that = (global::WinIU3_Dalletro_Launcher.Views.Dialogs.GoogleConfirmDialog)instance;
            return that.ImagenSeleccionadaBase64;
        }
        private object get_26_GoogleConfirmDialog_UsarImagenGoogle(object instance)
        {
            global::WinIU3_Dalletro_Launcher.Views.Dialogs.GoogleConfirmDialog that = (global::WinIU3_Dalletro_Launcher.Views.Dialogs.GoogleConfirmDialog)instance;
            return that.UsarImagenGoogle;
        }
        private object get_27_ProgressBar_IsIndeterminate(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.ProgressBar that = (global::Microsoft.UI.Xaml.Controls.ProgressBar)instance;
            return that.IsIndeterminate;
        }
        private void set_27_ProgressBar_IsIndeterminate(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.ProgressBar that = (global::Microsoft.UI.Xaml.Controls.ProgressBar)instance;
            that.IsIndeterminate = (global::System.Boolean)Value;
        }
        private object get_28_ProgressBar_ShowError(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.ProgressBar that = (global::Microsoft.UI.Xaml.Controls.ProgressBar)instance;
            return that.ShowError;
        }
        private void set_28_ProgressBar_ShowError(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.ProgressBar that = (global::Microsoft.UI.Xaml.Controls.ProgressBar)instance;
            that.ShowError = (global::System.Boolean)Value;
        }
        private object get_29_ProgressBar_ShowPaused(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.ProgressBar that = (global::Microsoft.UI.Xaml.Controls.ProgressBar)instance;
            return that.ShowPaused;
        }
        private void set_29_ProgressBar_ShowPaused(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.ProgressBar that = (global::Microsoft.UI.Xaml.Controls.ProgressBar)instance;
            that.ShowPaused = (global::System.Boolean)Value;
        }
        private object get_30_ProgressBar_TemplateSettings(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.ProgressBar that = (global::Microsoft.UI.Xaml.Controls.ProgressBar)instance;
            return that.TemplateSettings;
        }
        private object get_31_DataGrid_AutoGenerateColumns(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.AutoGenerateColumns;
        }
        private void set_31_DataGrid_AutoGenerateColumns(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.AutoGenerateColumns = (global::System.Boolean)Value;
        }
        private object get_32_DataGrid_HeadersVisibility(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.HeadersVisibility;
        }
        private void set_32_DataGrid_HeadersVisibility(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.HeadersVisibility = (global::CommunityToolkit.WinUI.UI.Controls.DataGridHeadersVisibility)Value;
        }
        private object get_33_DataGrid_AlternatingRowBackground(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.AlternatingRowBackground;
        }
        private void set_33_DataGrid_AlternatingRowBackground(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.AlternatingRowBackground = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }
        private object get_34_DataGrid_RowBackground(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.RowBackground;
        }
        private void set_34_DataGrid_RowBackground(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.RowBackground = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }
        private object get_35_DataGrid_GridLinesVisibility(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.GridLinesVisibility;
        }
        private void set_35_DataGrid_GridLinesVisibility(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.GridLinesVisibility = (global::CommunityToolkit.WinUI.UI.Controls.DataGridGridLinesVisibility)Value;
        }
        private object get_36_DataGrid_SelectionMode(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.SelectionMode;
        }
        private void set_36_DataGrid_SelectionMode(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.SelectionMode = (global::CommunityToolkit.WinUI.UI.Controls.DataGridSelectionMode)Value;
        }
        private object get_37_DataGrid_IsReadOnly(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.IsReadOnly;
        }
        private void set_37_DataGrid_IsReadOnly(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.IsReadOnly = (global::System.Boolean)Value;
        }
        private object get_38_DataGrid_Columns(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.Columns;
        }
        private object get_39_DataGridColumn_ActualWidth(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.ActualWidth;
        }
        private object get_40_DataGridColumn_CanUserReorder(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.CanUserReorder;
        }
        private void set_40_DataGridColumn_CanUserReorder(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.CanUserReorder = (global::System.Boolean)Value;
        }
        private object get_41_DataGridColumn_CanUserResize(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.CanUserResize;
        }
        private void set_41_DataGridColumn_CanUserResize(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.CanUserResize = (global::System.Boolean)Value;
        }
        private object get_42_DataGridColumn_CanUserSort(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.CanUserSort;
        }
        private void set_42_DataGridColumn_CanUserSort(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.CanUserSort = (global::System.Boolean)Value;
        }
        private object get_43_DataGridColumn_CellStyle(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.CellStyle;
        }
        private void set_43_DataGridColumn_CellStyle(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.CellStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_44_DataGridColumn_ClipboardContentBinding(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.ClipboardContentBinding;
        }
        private void set_44_DataGridColumn_ClipboardContentBinding(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.ClipboardContentBinding = (global::Microsoft.UI.Xaml.Data.Binding)Value;
        }
        private object get_45_DataGridColumn_DisplayIndex(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.DisplayIndex;
        }
        private void set_45_DataGridColumn_DisplayIndex(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.DisplayIndex = (global::System.Int32)Value;
        }
        private object get_46_DataGridColumn_DragIndicatorStyle(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.DragIndicatorStyle;
        }
        private void set_46_DataGridColumn_DragIndicatorStyle(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.DragIndicatorStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_47_DataGridColumn_HeaderStyle(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.HeaderStyle;
        }
        private void set_47_DataGridColumn_HeaderStyle(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.HeaderStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        private object get_48_DataGridColumn_Header(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.Header;
        }
        private void set_48_DataGridColumn_Header(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.Header = (global::System.Object)Value;
        }
        private object get_49_DataGridColumn_IsAutoGenerated(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.IsAutoGenerated;
        }
        private object get_50_DataGridColumn_IsFrozen(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.IsFrozen;
        }
        private object get_51_DataGridColumn_IsReadOnly(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.IsReadOnly;
        }
        private void set_51_DataGridColumn_IsReadOnly(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.IsReadOnly = (global::System.Boolean)Value;
        }
        private object get_52_DataGridColumn_MaxWidth(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.MaxWidth;
        }
        private void set_52_DataGridColumn_MaxWidth(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.MaxWidth = (global::System.Double)Value;
        }
        private object get_53_DataGridColumn_MinWidth(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.MinWidth;
        }
        private void set_53_DataGridColumn_MinWidth(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.MinWidth = (global::System.Double)Value;
        }
        private object get_54_DataGridColumn_SortDirection(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.SortDirection;
        }
        private void set_54_DataGridColumn_SortDirection(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.SortDirection = (global::System.Nullable<global::CommunityToolkit.WinUI.UI.Controls.DataGridSortDirection>)Value;
        }
        private object get_55_DataGridColumn_Tag(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.Tag;
        }
        private void set_55_DataGridColumn_Tag(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.Tag = (global::System.Object)Value;
        }
        private object get_56_DataGridColumn_Visibility(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.Visibility;
        }
        private void set_56_DataGridColumn_Visibility(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.Visibility = (global::Microsoft.UI.Xaml.Visibility)Value;
        }
        private object get_57_DataGridColumn_Width(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            return that.Width;
        }
        private void set_57_DataGridColumn_Width(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn that = (global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn)instance;
            that.Width = (global::CommunityToolkit.WinUI.UI.Controls.DataGridLength)Value;
        }
        private object get_58_DataGrid_AlternatingRowForeground(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.AlternatingRowForeground;
        }
        private void set_58_DataGrid_AlternatingRowForeground(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.AlternatingRowForeground = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }
        private object get_59_DataGrid_AreRowDetailsFrozen(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.AreRowDetailsFrozen;
        }
        private void set_59_DataGrid_AreRowDetailsFrozen(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.AreRowDetailsFrozen = (global::System.Boolean)Value;
        }
        private object get_60_DataGrid_AreRowGroupHeadersFrozen(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.AreRowGroupHeadersFrozen;
        }
        private void set_60_DataGrid_AreRowGroupHeadersFrozen(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.AreRowGroupHeadersFrozen = (global::System.Boolean)Value;
        }
        private object get_61_DataGrid_CanUserReorderColumns(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.CanUserReorderColumns;
        }
        private void set_61_DataGrid_CanUserReorderColumns(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.CanUserReorderColumns = (global::System.Boolean)Value;
        }
        private object get_62_DataGrid_CanUserResizeColumns(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.CanUserResizeColumns;
        }
        private void set_62_DataGrid_CanUserResizeColumns(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.CanUserResizeColumns = (global::System.Boolean)Value;
        }
        private object get_63_DataGrid_CanUserSortColumns(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.CanUserSortColumns;
        }
        private void set_63_DataGrid_CanUserSortColumns(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.CanUserSortColumns = (global::System.Boolean)Value;
        }
        private object get_64_DataGrid_CellStyle(object instance)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            return that.CellStyle;
        }
        private void set_64_DataGrid_CellStyle(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Controls.DataGrid that = (global::CommunityToolkit.WinUI.UI.Controls.DataGrid)instance;
            that.CellStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
    }
}
#pragma warning restore 1591
