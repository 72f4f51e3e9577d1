#pragma warning disable 1591

namespace LandaBex.LandaBex_XamlTypeInfo
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Runtime.CompilerServices;
    using global::Microsoft.UI.Xaml;
    using global::Microsoft.UI.Xaml.Data;
    using global::Microsoft.UI.Xaml.Controls;
    using global::Microsoft.UI.Xaml.Controls.Primitives;
    using global::Microsoft.UI.Xaml.Automation;
    using global::Microsoft.UI.Xaml.Media;
    using global::Microsoft.UI.Xaml.Media.Animation;
    using global::LandaBex;
    using global::WinUIEx;
    using global::System.Xml.Serialization;
    using global::System.Numerics;
    using global::System.IO;
 
    partial class XamlTypeInfoProvider
    {
        private Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType userType;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type type = _typeTable[typeIndex];
    
            switch (typeIndex)
            {
            case 0: // Microsoft.UI.Xaml.Controls.XamlControlsResources
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                userType.Activator = Activate_0_XamlControlsResources;
                userType.StaticInitializer = StaticInitializer_0_XamlControlsResources;
                userType.DictionaryAdd = MapAdd_0_XamlControlsResources;
                userType.AddMemberName("UseCompactResources");
                xamlType = userType;
                break;
            case 1:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 2:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 3:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 4:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 5: // WinUIEx.WindowEx
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                userType.Activator = Activate_5_WindowEx;
                userType.StaticInitializer = StaticInitializer_5_WindowEx;
                userType.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                userType.AddMemberName("WindowContent");
                userType.AddMemberName("Width");
                userType.AddMemberName("Height");
                userType.AddMemberName("Title");
                userType.AddMemberName("AppWindow");
                userType.AddMemberName("TaskBarIcon");
                userType.AddMemberName("PersistenceId");
                userType.AddMemberName("IsTitleBarVisible");
                userType.AddMemberName("IsMinimizable");
                userType.AddMemberName("IsMaximizable");
                userType.AddMemberName("IsResizable");
                userType.AddMemberName("IsVisibleInTray");
                userType.AddMemberName("WindowState");
                userType.AddMemberName("IsShownInSwitchers");
                userType.AddMemberName("IsAlwaysOnTop");
                userType.AddMemberName("Presenter");
                userType.AddMemberName("PresenterKind");
                userType.AddMemberName("MinWidth");
                userType.AddMemberName("MinHeight");
                userType.AddMemberName("MaxWidth");
                userType.AddMemberName("MaxHeight");
                userType.AddMemberName("Backdrop");
                xamlType = userType;
                break;
            case 6:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 7:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 8:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 9: // Microsoft.UI.Windowing.AppWindow
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_9_AppWindow;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 10: // WinUIEx.Icon
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_10_Icon;
                userType.CreateFromStringMethod = global::WinUIEx.Icon.FromFile;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 11: // WinUIEx.WindowState
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_11_WindowState;
                userType.AddEnumValue("Normal", global::WinUIEx.WindowState.Normal);
                userType.AddEnumValue("Minimized", global::WinUIEx.WindowState.Minimized);
                userType.AddEnumValue("Maximized", global::WinUIEx.WindowState.Maximized);
                xamlType = userType;
                break;
            case 12: // System.Enum
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = StaticInitializer_12_Enum;
                xamlType = userType;
                break;
            case 13: // System.ValueType
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_13_ValueType;
                xamlType = userType;
                break;
            case 14: // Microsoft.UI.Windowing.AppWindowPresenter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_14_AppWindowPresenter;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 15: // Microsoft.UI.Windowing.AppWindowPresenterKind
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_15_AppWindowPresenterKind;
                userType.AddEnumValue("Default", global::Microsoft.UI.Windowing.AppWindowPresenterKind.Default);
                userType.AddEnumValue("CompactOverlay", global::Microsoft.UI.Windowing.AppWindowPresenterKind.CompactOverlay);
                userType.AddEnumValue("FullScreen", global::Microsoft.UI.Windowing.AppWindowPresenterKind.FullScreen);
                userType.AddEnumValue("Overlapped", global::Microsoft.UI.Windowing.AppWindowPresenterKind.Overlapped);
                xamlType = userType;
                break;
            case 16: // Microsoft.UI.Xaml.Media.SystemBackdrop
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_16_SystemBackdrop;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 17: // LandaBex.MainWindow
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("WinUIEx.WindowEx"));
                userType.Activator = Activate_17_MainWindow;
                userType.StaticInitializer = StaticInitializer_17_MainWindow;
                userType.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                userType.AddMemberName("VoipPanel");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 18:
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_18_VoipPanel;
                userType.StaticInitializer = StaticInitializer_18_VoipPanel;
                userType.AddMemberName("FileTemplate");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 19:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 20:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 21: // LandaBex.Views.Popups.GoogleConfirmDialog
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_21_GoogleConfirmDialog;
                userType.AddMemberName("GamerTag");
                userType.AddMemberName("ImagenSeleccionadaBase64");
                userType.AddMemberName("UsarImagenGoogle");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 22:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 23:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 24: // Microsoft.UI.Xaml.Controls.ProgressBar
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.RangeBase"));
                userType.Activator = Activate_24_ProgressBar;
                userType.StaticInitializer = StaticInitializer_24_ProgressBar;
                userType.AddMemberName("IsIndeterminate");
                userType.AddMemberName("ShowError");
                userType.AddMemberName("ShowPaused");
                userType.AddMemberName("TemplateSettings");
                xamlType = userType;
                break;
            case 25:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 26: // Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = StaticInitializer_26_ProgressBarTemplateSettings;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 27:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 28: // CommunityToolkit.WinUI.UI.Controls.DataGrid
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_28_DataGrid;
                userType.StaticInitializer = StaticInitializer_28_DataGrid;
                userType.AddMemberName("AutoGenerateColumns");
                userType.AddMemberName("HeadersVisibility");
                userType.AddMemberName("AlternatingRowBackground");
                userType.AddMemberName("RowBackground");
                userType.AddMemberName("GridLinesVisibility");
                userType.AddMemberName("SelectionMode");
                userType.AddMemberName("IsReadOnly");
                userType.AddMemberName("Columns");
                userType.AddMemberName("AlternatingRowForeground");
                userType.AddMemberName("AreRowDetailsFrozen");
                userType.AddMemberName("AreRowGroupHeadersFrozen");
                userType.AddMemberName("CanUserReorderColumns");
                userType.AddMemberName("CanUserResizeColumns");
                userType.AddMemberName("CanUserSortColumns");
                userType.AddMemberName("CellStyle");
                userType.AddMemberName("ClipboardCopyMode");
                userType.AddMemberName("ColumnHeaderHeight");
                userType.AddMemberName("ColumnHeaderStyle");
                userType.AddMemberName("ColumnWidth");
                userType.AddMemberName("DataFetchSize");
                userType.AddMemberName("DragIndicatorStyle");
                userType.AddMemberName("DropLocationIndicatorStyle");
                userType.AddMemberName("FrozenColumnCount");
                userType.AddMemberName("HorizontalGridLinesBrush");
                userType.AddMemberName("HorizontalScrollBarVisibility");
                userType.AddMemberName("IsValid");
                userType.AddMemberName("IncrementalLoadingThreshold");
                userType.AddMemberName("IncrementalLoadingTrigger");
                userType.AddMemberName("ItemsSource");
                userType.AddMemberName("MaxColumnWidth");
                userType.AddMemberName("MinColumnWidth");
                userType.AddMemberName("RowDetailsTemplate");
                userType.AddMemberName("RowDetailsVisibilityMode");
                userType.AddMemberName("RowForeground");
                userType.AddMemberName("RowHeight");
                userType.AddMemberName("RowHeaderWidth");
                userType.AddMemberName("RowHeaderStyle");
                userType.AddMemberName("RowStyle");
                userType.AddMemberName("SelectedIndex");
                userType.AddMemberName("SelectedItem");
                userType.AddMemberName("VerticalGridLinesBrush");
                userType.AddMemberName("VerticalScrollBarVisibility");
                userType.AddMemberName("CurrentColumn");
                userType.AddMemberName("RowGroupHeaderPropertyNameAlternative");
                userType.AddMemberName("RowGroupHeaderStyles");
                userType.AddMemberName("SelectedItems");
                xamlType = userType;
                break;
            case 29:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 30: // CommunityToolkit.WinUI.UI.Controls.DataGridHeadersVisibility
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_30_DataGridHeadersVisibility;
                userType.AddEnumValue("None", global::CommunityToolkit.WinUI.UI.Controls.DataGridHeadersVisibility.None);
                userType.AddEnumValue("Column", global::CommunityToolkit.WinUI.UI.Controls.DataGridHeadersVisibility.Column);
                userType.AddEnumValue("Row", global::CommunityToolkit.WinUI.UI.Controls.DataGridHeadersVisibility.Row);
                userType.AddEnumValue("All", global::CommunityToolkit.WinUI.UI.Controls.DataGridHeadersVisibility.All);
                xamlType = userType;
                break;
            case 31:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 32: // CommunityToolkit.WinUI.UI.Controls.DataGridGridLinesVisibility
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_32_DataGridGridLinesVisibility;
                userType.AddEnumValue("None", global::CommunityToolkit.WinUI.UI.Controls.DataGridGridLinesVisibility.None);
                userType.AddEnumValue("Horizontal", global::CommunityToolkit.WinUI.UI.Controls.DataGridGridLinesVisibility.Horizontal);
                userType.AddEnumValue("Vertical", global::CommunityToolkit.WinUI.UI.Controls.DataGridGridLinesVisibility.Vertical);
                userType.AddEnumValue("All", global::CommunityToolkit.WinUI.UI.Controls.DataGridGridLinesVisibility.All);
                xamlType = userType;
                break;
            case 33: // CommunityToolkit.WinUI.UI.Controls.DataGridSelectionMode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_33_DataGridSelectionMode;
                userType.AddEnumValue("Extended", global::CommunityToolkit.WinUI.UI.Controls.DataGridSelectionMode.Extended);
                userType.AddEnumValue("Single", global::CommunityToolkit.WinUI.UI.Controls.DataGridSelectionMode.Single);
                xamlType = userType;
                break;
            case 34: // System.Collections.ObjectModel.ObservableCollection`1<CommunityToolkit.WinUI.UI.Controls.DataGridColumn>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<CommunityToolkit.WinUI.UI.Controls.DataGridColumn>"));
                userType.StaticInitializer = StaticInitializer_34_ObservableCollection;
                userType.CollectionAdd = VectorAdd_34_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 35: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_35_Collection;
                userType.StaticInitializer = StaticInitializer_35_Collection;
                userType.CollectionAdd = VectorAdd_35_Collection;
                xamlType = userType;
                break;
            case 36: // CommunityToolkit.WinUI.UI.Controls.DataGridColumn
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = StaticInitializer_36_DataGridColumn;
                userType.AddMemberName("ActualWidth");
                userType.AddMemberName("CanUserReorder");
                userType.AddMemberName("CanUserResize");
                userType.AddMemberName("CanUserSort");
                userType.AddMemberName("CellStyle");
                userType.AddMemberName("ClipboardContentBinding");
                userType.AddMemberName("DisplayIndex");
                userType.AddMemberName("DragIndicatorStyle");
                userType.AddMemberName("HeaderStyle");
                userType.AddMemberName("Header");
                userType.AddMemberName("IsAutoGenerated");
                userType.AddMemberName("IsFrozen");
                userType.AddMemberName("IsReadOnly");
                userType.AddMemberName("MaxWidth");
                userType.AddMemberName("MinWidth");
                userType.AddMemberName("SortDirection");
                userType.AddMemberName("Tag");
                userType.AddMemberName("Visibility");
                userType.AddMemberName("Width");
                xamlType = userType;
                break;
            case 37:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 38:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 39:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 40: // System.Nullable`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetBoxedType(GetXamlTypeByName("CommunityToolkit.WinUI.UI.Controls.DataGridSortDirection"));
                userType.BoxInstance = userType.BoxType<global::CommunityToolkit.WinUI.UI.Controls.DataGridSortDirection>;
                userType.StaticInitializer = StaticInitializer_40_Nullable;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 41: // CommunityToolkit.WinUI.UI.Controls.DataGridSortDirection
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_41_DataGridSortDirection;
                userType.AddEnumValue("Ascending", global::CommunityToolkit.WinUI.UI.Controls.DataGridSortDirection.Ascending);
                userType.AddEnumValue("Descending", global::CommunityToolkit.WinUI.UI.Controls.DataGridSortDirection.Descending);
                xamlType = userType;
                break;
            case 42:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 43: // CommunityToolkit.WinUI.UI.Controls.DataGridLength
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = StaticInitializer_43_DataGridLength;
                userType.CreateFromStringMethod = (x) => (object)global::CommunityToolkit.WinUI.UI.Controls.DataGridLength.ConvertFromString(x);
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 44: // CommunityToolkit.WinUI.UI.Controls.DataGridClipboardCopyMode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_44_DataGridClipboardCopyMode;
                userType.AddEnumValue("None", global::CommunityToolkit.WinUI.UI.Controls.DataGridClipboardCopyMode.None);
                userType.AddEnumValue("ExcludeHeader", global::CommunityToolkit.WinUI.UI.Controls.DataGridClipboardCopyMode.ExcludeHeader);
                userType.AddEnumValue("IncludeHeader", global::CommunityToolkit.WinUI.UI.Controls.DataGridClipboardCopyMode.IncludeHeader);
                xamlType = userType;
                break;
            case 45:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 46:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 47: // System.Collections.IEnumerable
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = StaticInitializer_47_IEnumerable;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 48:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 49: // CommunityToolkit.WinUI.UI.Controls.DataGridRowDetailsVisibilityMode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_49_DataGridRowDetailsVisibilityMode;
                userType.AddEnumValue("VisibleWhenSelected", global::CommunityToolkit.WinUI.UI.Controls.DataGridRowDetailsVisibilityMode.VisibleWhenSelected);
                userType.AddEnumValue("Visible", global::CommunityToolkit.WinUI.UI.Controls.DataGridRowDetailsVisibilityMode.Visible);
                userType.AddEnumValue("Collapsed", global::CommunityToolkit.WinUI.UI.Controls.DataGridRowDetailsVisibilityMode.Collapsed);
                xamlType = userType;
                break;
            case 50: // System.Collections.ObjectModel.ObservableCollection`1<Microsoft.UI.Xaml.Style>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<Microsoft.UI.Xaml.Style>"));
                userType.StaticInitializer = StaticInitializer_50_ObservableCollection;
                userType.CollectionAdd = VectorAdd_50_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 51: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_51_Collection;
                userType.StaticInitializer = StaticInitializer_51_Collection;
                userType.CollectionAdd = VectorAdd_51_Collection;
                xamlType = userType;
                break;
            case 52: // System.Collections.IList
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = StaticInitializer_52_IList;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 53: // CommunityToolkit.WinUI.UI.Controls.DataGridTextColumn
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.WinUI.UI.Controls.DataGridBoundColumn"));
                userType.Activator = Activate_53_DataGridTextColumn;
                userType.StaticInitializer = StaticInitializer_53_DataGridTextColumn;
                userType.AddMemberName("FontFamily");
                userType.AddMemberName("FontSize");
                userType.AddMemberName("FontStyle");
                userType.AddMemberName("FontWeight");
                userType.AddMemberName("Foreground");
                xamlType = userType;
                break;
            case 54: // CommunityToolkit.WinUI.UI.Controls.DataGridBoundColumn
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("CommunityToolkit.WinUI.UI.Controls.DataGridColumn"));
                userType.StaticInitializer = StaticInitializer_54_DataGridBoundColumn;
                userType.AddMemberName("Binding");
                userType.AddMemberName("ClipboardContentBinding");
                userType.AddMemberName("EditingElementStyle");
                userType.AddMemberName("ElementStyle");
                xamlType = userType;
                break;
            case 55:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 56: // Windows.UI.Text.FontStyle
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_56_FontStyle;
                userType.AddEnumValue("Normal", global::Windows.UI.Text.FontStyle.Normal);
                userType.AddEnumValue("Oblique", global::Windows.UI.Text.FontStyle.Oblique);
                userType.AddEnumValue("Italic", global::Windows.UI.Text.FontStyle.Italic);
                xamlType = userType;
                break;
            case 57: // Windows.UI.Text.FontWeight
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = StaticInitializer_57_FontWeight;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 58: // LandaBex.Views.BurningCrusade
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_58_BurningCrusade;
                userType.StaticInitializer = StaticInitializer_58_BurningCrusade;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 59: // Microsoft.UI.Xaml.Controls.TabView
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_59_TabView;
                userType.StaticInitializer = StaticInitializer_59_TabView;
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Controls.TabView.TabItems");
                userType.AddMemberName("TabItems");
                userType.AddMemberName("IsAddTabButtonVisible");
                userType.AddMemberName("AddTabButtonCommand");
                userType.AddMemberName("AddTabButtonCommandParameter");
                userType.AddMemberName("AllowDropTabs");
                userType.AddMemberName("CanDragTabs");
                userType.AddMemberName("CanReorderTabs");
                userType.AddMemberName("CanTearOutTabs");
                userType.AddMemberName("CloseButtonOverlayMode");
                userType.AddMemberName("SelectedIndex");
                userType.AddMemberName("SelectedItem");
                userType.AddMemberName("TabItemTemplate");
                userType.AddMemberName("TabItemTemplateSelector");
                userType.AddMemberName("TabItemsSource");
                userType.AddMemberName("TabStripFooter");
                userType.AddMemberName("TabStripFooterTemplate");
                userType.AddMemberName("TabStripHeader");
                userType.AddMemberName("TabStripHeaderTemplate");
                userType.AddMemberName("TabWidthMode");
                xamlType = userType;
                break;
            case 60: // System.Collections.Generic.IList`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = StaticInitializer_60_IList;
                userType.CollectionAdd = VectorAdd_60_IList;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 61: // System.Windows.Input.ICommand
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = StaticInitializer_61_ICommand;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 62: // Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_62_TabViewCloseButtonOverlayMode;
                userType.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.Auto);
                userType.AddEnumValue("OnPointerOver", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.OnPointerOver);
                userType.AddEnumValue("Always", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.Always);
                xamlType = userType;
                break;
            case 63:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 64: // Microsoft.UI.Xaml.Controls.TabViewWidthMode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_64_TabViewWidthMode;
                userType.AddEnumValue("Equal", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.Equal);
                userType.AddEnumValue("SizeToContent", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.SizeToContent);
                userType.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.Compact);
                xamlType = userType;
                break;
            case 65: // Microsoft.UI.Xaml.Controls.TabViewItem
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ListViewItem"));
                userType.Activator = Activate_65_TabViewItem;
                userType.StaticInitializer = StaticInitializer_65_TabViewItem;
                userType.AddMemberName("Header");
                userType.AddMemberName("HeaderTemplate");
                userType.AddMemberName("IconSource");
                userType.AddMemberName("IsClosable");
                userType.AddMemberName("TabViewTemplateSettings");
                xamlType = userType;
                break;
            case 66:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 67:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 68: // Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = StaticInitializer_68_TabViewItemTemplateSettings;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 69: // Microsoft.UI.Xaml.Controls.NumberBox
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_69_NumberBox;
                userType.StaticInitializer = StaticInitializer_69_NumberBox;
                userType.AddMemberName("Value");
                userType.AddMemberName("Minimum");
                userType.AddMemberName("Maximum");
                userType.AddMemberName("AcceptsExpression");
                userType.AddMemberName("Description");
                userType.AddMemberName("Header");
                userType.AddMemberName("HeaderTemplate");
                userType.AddMemberName("IsWrapEnabled");
                userType.AddMemberName("LargeChange");
                userType.AddMemberName("NumberFormatter");
                userType.AddMemberName("PlaceholderText");
                userType.AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                userType.AddMemberName("SelectionFlyout");
                userType.AddMemberName("SelectionHighlightColor");
                userType.AddMemberName("SmallChange");
                userType.AddMemberName("SpinButtonPlacementMode");
                userType.AddMemberName("Text");
                userType.AddMemberName("TextReadingOrder");
                userType.AddMemberName("ValidationMode");
                xamlType = userType;
                break;
            case 70: // Windows.Globalization.NumberFormatting.INumberFormatter2
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = StaticInitializer_70_INumberFormatter2;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 71:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 72:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 73: // Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_73_NumberBoxSpinButtonPlacementMode;
                userType.AddEnumValue("Hidden", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                userType.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                userType.AddEnumValue("Inline", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                xamlType = userType;
                break;
            case 74:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 75: // Microsoft.UI.Xaml.Controls.NumberBoxValidationMode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_75_NumberBoxValidationMode;
                userType.AddEnumValue("InvalidInputOverwritten", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                userType.AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                xamlType = userType;
                break;
            case 76: // LandaBex.Views.DefaultGamePanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.StaticInitializer = StaticInitializer_76_DefaultGamePanel;
                userType.AddMemberName("IsReadOnly");
                userType.AddMemberName("IsEditable");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 77: // Microsoft.UI.Xaml.Controls.WebView2
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                userType.Activator = Activate_77_WebView2;
                userType.StaticInitializer = StaticInitializer_77_WebView2;
                userType.AddMemberName("DefaultBackgroundColor");
                userType.AddMemberName("CanGoBack");
                userType.AddMemberName("CanGoForward");
                userType.AddMemberName("CoreWebView2");
                userType.AddMemberName("Source");
                xamlType = userType;
                break;
            case 78:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 79: // Windows.UI.Color
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = StaticInitializer_79_Color;
                xamlType = userType;
                break;
            case 80: // Microsoft.Web.WebView2.Core.CoreWebView2
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_80_CoreWebView2;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 81: // System.Uri
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_81_Uri;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 82: // Microsoft.Graphics.Canvas.UI.Xaml.CanvasControl
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_82_CanvasControl;
                userType.StaticInitializer = StaticInitializer_82_CanvasControl;
                userType.AddMemberName("ClearColor");
                userType.AddMemberName("CustomDevice");
                userType.AddMemberName("Device");
                userType.AddMemberName("Dpi");
                userType.AddMemberName("DpiScale");
                userType.AddMemberName("ForceSoftwareRenderer");
                userType.AddMemberName("ReadyToDraw");
                userType.AddMemberName("Size");
                userType.AddMemberName("UseSharedDevice");
                xamlType = userType;
                break;
            case 83: // Microsoft.Graphics.Canvas.CanvasDevice
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_83_CanvasDevice;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 84:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 85:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 86: // Microsoft.UI.Xaml.Controls.Expander
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                userType.Activator = Activate_86_Expander;
                userType.StaticInitializer = StaticInitializer_86_Expander;
                userType.AddMemberName("Header");
                userType.AddMemberName("ExpandDirection");
                userType.AddMemberName("HeaderTemplate");
                userType.AddMemberName("HeaderTemplateSelector");
                userType.AddMemberName("IsExpanded");
                userType.AddMemberName("TemplateSettings");
                xamlType = userType;
                break;
            case 87: // Microsoft.UI.Xaml.Controls.ExpandDirection
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_87_ExpandDirection;
                userType.AddEnumValue("Down", global::Microsoft.UI.Xaml.Controls.ExpandDirection.Down);
                userType.AddEnumValue("Up", global::Microsoft.UI.Xaml.Controls.ExpandDirection.Up);
                xamlType = userType;
                break;
            case 88: // Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = StaticInitializer_88_ExpanderTemplateSettings;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 89: // Microsoft.UI.Xaml.Controls.ProgressRing
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_89_ProgressRing;
                userType.StaticInitializer = StaticInitializer_89_ProgressRing;
                userType.AddMemberName("IsActive");
                userType.AddMemberName("IsIndeterminate");
                userType.AddMemberName("Maximum");
                userType.AddMemberName("Minimum");
                userType.AddMemberName("TemplateSettings");
                userType.AddMemberName("Value");
                xamlType = userType;
                break;
            case 90: // Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = StaticInitializer_90_ProgressRingTemplateSettings;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 91: // LandaBex.Views.Minecraft
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_91_Minecraft;
                userType.StaticInitializer = StaticInitializer_91_Minecraft;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 92: // LandaBex.Converters.EstadoServidorToBrushConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_92_EstadoServidorToBrushConverter;
                userType.StaticInitializer = StaticInitializer_92_EstadoServidorToBrushConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 93: // LandaBex.Converters.BoolToVisibilityConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_93_BoolToVisibilityConverter;
                userType.StaticInitializer = StaticInitializer_93_BoolToVisibilityConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 94: // LandaBex.Converters.InverseBoolToVisibilityConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_94_InverseBoolToVisibilityConverter;
                userType.StaticInitializer = StaticInitializer_94_InverseBoolToVisibilityConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 95: // LandaBex.Converters.Linkify
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_95_Linkify;
                userType.AddMemberName("Text");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 96: // Microsoft.UI.Xaml.Controls.PersonPicture
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_96_PersonPicture;
                userType.StaticInitializer = StaticInitializer_96_PersonPicture;
                userType.AddMemberName("ProfilePicture");
                userType.AddMemberName("DisplayName");
                userType.AddMemberName("Initials");
                userType.AddMemberName("BadgeGlyph");
                userType.AddMemberName("BadgeImageSource");
                userType.AddMemberName("BadgeNumber");
                userType.AddMemberName("BadgeText");
                userType.AddMemberName("Contact");
                userType.AddMemberName("IsGroup");
                userType.AddMemberName("PreferSmallImage");
                userType.AddMemberName("TemplateSettings");
                xamlType = userType;
                break;
            case 97:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 98: // Windows.ApplicationModel.Contacts.Contact
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_98_Contact;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 99: // Microsoft.UI.Xaml.Controls.PersonPictureTemplateSettings
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = StaticInitializer_99_PersonPictureTemplateSettings;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 100: // LandaBex.Views.ComunidadView
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_100_ComunidadView;
                userType.StaticInitializer = StaticInitializer_100_ComunidadView;
                userType.AddMemberName("Feed");
                userType.AddMemberName("NuevoPost");
                userType.AddMemberName("UsuarioGamertag");
                userType.AddMemberName("UsuarioAvatarImage");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 101: // System.Collections.ObjectModel.ObservableCollection`1<PostViewModel>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<PostViewModel>"));
                userType.StaticInitializer = StaticInitializer_101_ObservableCollection;
                userType.CollectionAdd = VectorAdd_101_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 102: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_102_Collection;
                userType.StaticInitializer = StaticInitializer_102_Collection;
                userType.CollectionAdd = VectorAdd_102_Collection;
                xamlType = userType;
                break;
            case 103: // LandaBex.Views.ComunidadView.PostViewModel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_103_PostViewModel;
                userType.StaticInitializer = StaticInitializer_103_PostViewModel;
                userType.AddMemberName("Comentarios");
                userType.AddMemberName("Id");
                userType.AddMemberName("Gamertag");
                userType.AddMemberName("AvatarUrl");
                userType.AddMemberName("Rol");
                userType.AddMemberName("Titulo");
                userType.AddMemberName("Contenido");
                userType.AddMemberName("ContenidoExpandido");
                userType.AddMemberName("IsContenidoLargo");
                userType.AddMemberName("IsContenidoExpanded");
                userType.AddMemberName("ExpandirContenidoTexto");
                userType.AddMemberName("ContenidoMostrado");
                userType.AddMemberName("ContenidoConLinks");
                userType.AddMemberName("LinkUrl");
                userType.AddMemberName("LinkTitulo");
                userType.AddMemberName("LinkDescripcion");
                userType.AddMemberName("LinkImagenUrl");
                userType.AddMemberName("Fijado");
                userType.AddMemberName("CreadoEn");
                userType.AddMemberName("ImagenVisibility");
                userType.AddMemberName("ComentarioActual");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 104: // System.Collections.ObjectModel.ObservableCollection`1<ComentarioViewModel>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<LandaBex.Models.Comunidad.ComentarioViewModel>"));
                userType.StaticInitializer = StaticInitializer_104_ObservableCollection;
                userType.CollectionAdd = VectorAdd_104_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 105: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_105_Collection;
                userType.StaticInitializer = StaticInitializer_105_Collection;
                userType.CollectionAdd = VectorAdd_105_Collection;
                xamlType = userType;
                break;
            case 106: // LandaBex.Models.Comunidad.ComentarioViewModel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_106_ComentarioViewModel;
                userType.StaticInitializer = StaticInitializer_106_ComentarioViewModel;
                userType.AddMemberName("Id");
                userType.AddMemberName("PostId");
                userType.AddMemberName("AutorId");
                userType.AddMemberName("AutorGamertag");
                userType.AddMemberName("AutorRol");
                userType.AddMemberName("AvatarUrl");
                userType.AddMemberName("Contenido");
                userType.AddMemberName("CreadoEn");
                userType.AddMemberName("FechaFormateada");
                userType.AddMemberName("ContenidoInlines");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 107:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 108: // System.DateTime
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.StaticInitializer = StaticInitializer_108_DateTime;
                xamlType = userType;
                break;
            case 109: // IEnumerable
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = StaticInitializer_109_IEnumerable;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 110:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 111: // Microsoft.UI.Xaml.Controls.ColorPicker
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_111_ColorPicker;
                userType.StaticInitializer = StaticInitializer_111_ColorPicker;
                userType.AddMemberName("ColorSpectrumShape");
                userType.AddMemberName("IsAlphaEnabled");
                userType.AddMemberName("Color");
                userType.AddMemberName("ColorSpectrumComponents");
                userType.AddMemberName("IsAlphaSliderVisible");
                userType.AddMemberName("IsAlphaTextInputVisible");
                userType.AddMemberName("IsColorChannelTextInputVisible");
                userType.AddMemberName("IsColorPreviewVisible");
                userType.AddMemberName("IsColorSliderVisible");
                userType.AddMemberName("IsColorSpectrumVisible");
                userType.AddMemberName("IsHexInputVisible");
                userType.AddMemberName("IsMoreButtonVisible");
                userType.AddMemberName("MaxHue");
                userType.AddMemberName("MaxSaturation");
                userType.AddMemberName("MaxValue");
                userType.AddMemberName("MinHue");
                userType.AddMemberName("MinSaturation");
                userType.AddMemberName("MinValue");
                userType.AddMemberName("Orientation");
                userType.AddMemberName("PreviousColor");
                xamlType = userType;
                break;
            case 112: // Microsoft.UI.Xaml.Controls.ColorSpectrumShape
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_112_ColorSpectrumShape;
                userType.AddEnumValue("Box", global::Microsoft.UI.Xaml.Controls.ColorSpectrumShape.Box);
                userType.AddEnumValue("Ring", global::Microsoft.UI.Xaml.Controls.ColorSpectrumShape.Ring);
                xamlType = userType;
                break;
            case 113: // Microsoft.UI.Xaml.Controls.ColorSpectrumComponents
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_113_ColorSpectrumComponents;
                userType.AddEnumValue("HueValue", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.HueValue);
                userType.AddEnumValue("ValueHue", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.ValueHue);
                userType.AddEnumValue("HueSaturation", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.HueSaturation);
                userType.AddEnumValue("SaturationHue", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.SaturationHue);
                userType.AddEnumValue("SaturationValue", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.SaturationValue);
                userType.AddEnumValue("ValueSaturation", global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents.ValueSaturation);
                xamlType = userType;
                break;
            case 114:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 115: // System.Nullable`1<Windows.UI.Color>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetBoxedType(GetXamlTypeByName("Windows.UI.Color"));
                userType.BoxInstance = userType.BoxType<global::Windows.UI.Color>;
                userType.StaticInitializer = StaticInitializer_115_Nullable;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 116: // Microsoft.UI.Xaml.Controls.ItemsRepeater
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                userType.Activator = Activate_116_ItemsRepeater;
                userType.StaticInitializer = StaticInitializer_116_ItemsRepeater;
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemsRepeater.ItemTemplate");
                userType.AddMemberName("ItemTemplate");
                userType.AddMemberName("Layout");
                userType.AddMemberName("Background");
                userType.AddMemberName("HorizontalCacheLength");
                userType.AddMemberName("ItemTransitionProvider");
                userType.AddMemberName("ItemsSource");
                userType.AddMemberName("ItemsSourceView");
                userType.AddMemberName("VerticalCacheLength");
                xamlType = userType;
                break;
            case 117: // Microsoft.UI.Xaml.Controls.Layout
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.StaticInitializer = StaticInitializer_117_Layout;
                userType.AddMemberName("IndexBasedLayoutOrientation");
                xamlType = userType;
                break;
            case 118: // Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_118_ItemCollectionTransitionProvider;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 119: // Microsoft.UI.Xaml.Controls.ItemsSourceView
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_119_ItemsSourceView;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 120: // Microsoft.UI.Xaml.Controls.StackLayout
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.VirtualizingLayout"));
                userType.Activator = Activate_120_StackLayout;
                userType.StaticInitializer = StaticInitializer_120_StackLayout;
                userType.AddMemberName("Orientation");
                userType.AddMemberName("Spacing");
                xamlType = userType;
                break;
            case 121: // Microsoft.UI.Xaml.Controls.VirtualizingLayout
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Layout"));
                userType.Activator = Activate_121_VirtualizingLayout;
                userType.StaticInitializer = StaticInitializer_121_VirtualizingLayout;
                xamlType = userType;
                break;
            case 122: // Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_122_IndexBasedLayoutOrientation;
                userType.AddEnumValue("None", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.None);
                userType.AddEnumValue("TopToBottom", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.TopToBottom);
                userType.AddEnumValue("LeftToRight", global::Microsoft.UI.Xaml.Controls.IndexBasedLayoutOrientation.LeftToRight);
                xamlType = userType;
                break;
            case 123: // Microsoft.UI.Xaml.Controls.UniformGridLayout
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.VirtualizingLayout"));
                userType.Activator = Activate_123_UniformGridLayout;
                userType.StaticInitializer = StaticInitializer_123_UniformGridLayout;
                userType.AddMemberName("Orientation");
                userType.AddMemberName("MaximumRowsOrColumns");
                userType.AddMemberName("ItemsStretch");
                userType.AddMemberName("ItemsJustification");
                userType.AddMemberName("MinColumnSpacing");
                userType.AddMemberName("MinItemHeight");
                userType.AddMemberName("MinItemWidth");
                userType.AddMemberName("MinRowSpacing");
                xamlType = userType;
                break;
            case 124: // Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_124_UniformGridLayoutItemsStretch;
                userType.AddEnumValue("None", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.None);
                userType.AddEnumValue("Fill", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.Fill);
                userType.AddEnumValue("Uniform", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsStretch.Uniform);
                xamlType = userType;
                break;
            case 125: // Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_125_UniformGridLayoutItemsJustification;
                userType.AddEnumValue("Start", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.Start);
                userType.AddEnumValue("Center", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.Center);
                userType.AddEnumValue("End", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.End);
                userType.AddEnumValue("SpaceAround", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceAround);
                userType.AddEnumValue("SpaceBetween", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceBetween);
                userType.AddEnumValue("SpaceEvenly", global::Microsoft.UI.Xaml.Controls.UniformGridLayoutItemsJustification.SpaceEvenly);
                xamlType = userType;
                break;
            case 126:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 127: // LandaBex.Views.ConfigPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_127_ConfigPanel;
                userType.StaticInitializer = StaticInitializer_127_ConfigPanel;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 128: // LandaBex.Converters.FolderIconConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_128_FolderIconConverter;
                userType.StaticInitializer = StaticInitializer_128_FolderIconConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 129: // LandaBex.Converters.FolderColorConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_129_FolderColorConverter;
                userType.StaticInitializer = StaticInitializer_129_FolderColorConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 130: // LandaBex.Converters.ExtensionColorConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_130_ExtensionColorConverter;
                userType.StaticInitializer = StaticInitializer_130_ExtensionColorConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 131: // Microsoft.UI.Xaml.Controls.TreeView
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                userType.Activator = Activate_131_TreeView;
                userType.StaticInitializer = StaticInitializer_131_TreeView;
                userType.AddMemberName("SelectionMode");
                userType.AddMemberName("ItemTemplate");
                userType.AddMemberName("CanDragItems");
                userType.AddMemberName("CanReorderItems");
                userType.AddMemberName("ItemContainerStyle");
                userType.AddMemberName("ItemContainerStyleSelector");
                userType.AddMemberName("ItemContainerTransitions");
                userType.AddMemberName("ItemTemplateSelector");
                userType.AddMemberName("ItemsSource");
                userType.AddMemberName("RootNodes");
                userType.AddMemberName("SelectedItem");
                userType.AddMemberName("SelectedItems");
                userType.AddMemberName("SelectedNode");
                userType.AddMemberName("SelectedNodes");
                xamlType = userType;
                break;
            case 132: // Microsoft.UI.Xaml.Controls.TreeViewSelectionMode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_132_TreeViewSelectionMode;
                userType.AddEnumValue("None", global::Microsoft.UI.Xaml.Controls.TreeViewSelectionMode.None);
                userType.AddEnumValue("Single", global::Microsoft.UI.Xaml.Controls.TreeViewSelectionMode.Single);
                userType.AddEnumValue("Multiple", global::Microsoft.UI.Xaml.Controls.TreeViewSelectionMode.Multiple);
                xamlType = userType;
                break;
            case 133:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 134:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 135: // System.Collections.Generic.IList`1<Microsoft.UI.Xaml.Controls.TreeViewNode>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = StaticInitializer_135_IList;
                userType.CollectionAdd = VectorAdd_135_IList;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 136: // Microsoft.UI.Xaml.Controls.TreeViewNode
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                userType.Activator = Activate_136_TreeViewNode;
                userType.StaticInitializer = StaticInitializer_136_TreeViewNode;
                userType.AddMemberName("Children");
                userType.AddMemberName("Content");
                userType.AddMemberName("Depth");
                userType.AddMemberName("HasChildren");
                userType.AddMemberName("HasUnrealizedChildren");
                userType.AddMemberName("IsExpanded");
                userType.AddMemberName("Parent");
                userType.SetIsBindable();
                xamlType = userType;
                break;
            case 137: // LandaBex.Views.CreateServerPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_137_CreateServerPanel;
                userType.StaticInitializer = StaticInitializer_137_CreateServerPanel;
                userType.AddMemberName("NuevoServidor");
                userType.AddMemberName("ImagenesEncontradas");
                userType.AddMemberName("RamasSteamComunes");
                userType.AddMemberName("ArbolArchivos");
                userType.AddMemberName("ImagenPreview");
                userType.AddMemberName("Servidores");
                userType.AddMemberName("SteamAppResults");
                userType.AddMemberName("EstadoPreparacionTexto");
                userType.AddMemberName("EstadoPreparacionColor");
                userType.AddMemberName("ServidorSeleccionado");
                userType.AddMemberName("ArchivoSeleccionado");
                userType.AddMemberName("RutaArchivoSeleccionado");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 138: // LandaBex.Views.CreateServerPanel.CrearServidorDto
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_138_CrearServidorDto;
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 139: // System.Collections.ObjectModel.ObservableCollection`1<String>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<String>"));
                userType.StaticInitializer = StaticInitializer_139_ObservableCollection;
                userType.CollectionAdd = VectorAdd_139_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 140: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_140_Collection;
                userType.StaticInitializer = StaticInitializer_140_Collection;
                userType.CollectionAdd = VectorAdd_140_Collection;
                xamlType = userType;
                break;
            case 141: // System.Collections.ObjectModel.ObservableCollection`1<FileTreeNodeDto>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<LandaBex.Domain.FileTreeNodeDto>"));
                userType.StaticInitializer = StaticInitializer_141_ObservableCollection;
                userType.CollectionAdd = VectorAdd_141_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 142: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_142_Collection;
                userType.StaticInitializer = StaticInitializer_142_Collection;
                userType.CollectionAdd = VectorAdd_142_Collection;
                xamlType = userType;
                break;
            case 143: // LandaBex.Domain.FileTreeNodeDto
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_143_FileTreeNodeDto;
                userType.StaticInitializer = StaticInitializer_143_FileTreeNodeDto;
                userType.AddMemberName("Name");
                userType.AddMemberName("FullPath");
                userType.AddMemberName("IsDirectory");
                userType.AddMemberName("EsConfigurable");
                userType.AddMemberName("Children");
                userType.AddMemberName("Extension");
                userType.AddMemberName("EsArchivoConfigurable");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 144:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 145: // System.Collections.ObjectModel.ObservableCollection`1<ServidorResumenDto>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<LandaBex.Domain.ServidorResumenDto>"));
                userType.StaticInitializer = StaticInitializer_145_ObservableCollection;
                userType.CollectionAdd = VectorAdd_145_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 146: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_146_Collection;
                userType.StaticInitializer = StaticInitializer_146_Collection;
                userType.CollectionAdd = VectorAdd_146_Collection;
                xamlType = userType;
                break;
            case 147: // LandaBex.Domain.ServidorResumenDto
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_147_ServidorResumenDto;
                userType.StaticInitializer = StaticInitializer_147_ServidorResumenDto;
                userType.AddMemberName("id");
                userType.AddMemberName("nombre");
                userType.AddMemberName("localpath");
                userType.AddMemberName("serverlocation");
                userType.AddMemberName("nombreEjecutable");
                userType.AddMemberName("operativo");
                userType.AddMemberName("urlimage");
                userType.AddMemberName("infoserver");
                userType.AddMemberName("urlconection");
                userType.AddMemberName("servidorescol");
                userType.AddMemberName("EstadoTexto");
                userType.AddMemberName("FondoFila");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 148: // System.Collections.ObjectModel.ObservableCollection`1<LandaBex.Models.Steam.SteamAppComboItem>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<LandaBex.Models.Steam.SteamAppComboItem>"));
                userType.StaticInitializer = StaticInitializer_148_ObservableCollection;
                userType.CollectionAdd = VectorAdd_148_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 149: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_149_Collection;
                userType.StaticInitializer = StaticInitializer_149_Collection;
                userType.CollectionAdd = VectorAdd_149_Collection;
                xamlType = userType;
                break;
            case 150: // LandaBex.Models.Steam.SteamAppComboItem
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_150_SteamAppComboItem;
                userType.StaticInitializer = StaticInitializer_150_SteamAppComboItem;
                userType.AddMemberName("AppId");
                userType.AddMemberName("Name");
                userType.AddMemberName("Display");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 151: // LandaBex.Views.EmulatorPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_151_EmulatorPanel;
                userType.StaticInitializer = StaticInitializer_151_EmulatorPanel;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 152: // LandaBex.Views.EmulatorPanel.ImageToBitmapImageConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_152_ImageToBitmapImageConverter;
                userType.StaticInitializer = StaticInitializer_152_ImageToBitmapImageConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 153: // LandaBex.Views.EpicGamesPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_153_EpicGamesPanel;
                userType.StaticInitializer = StaticInitializer_153_EpicGamesPanel;
                userType.AddMemberName("JuegosEpic");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 154: // System.Collections.ObjectModel.ObservableCollection`1<EpicGameViewModel>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<LandaBex.Models.EpicGameViewModel>"));
                userType.StaticInitializer = StaticInitializer_154_ObservableCollection;
                userType.CollectionAdd = VectorAdd_154_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 155: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_155_Collection;
                userType.StaticInitializer = StaticInitializer_155_Collection;
                userType.CollectionAdd = VectorAdd_155_Collection;
                xamlType = userType;
                break;
            case 156: // LandaBex.Models.EpicGameViewModel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_156_EpicGameViewModel;
                userType.StaticInitializer = StaticInitializer_156_EpicGameViewModel;
                userType.AddMemberName("Nombre");
                userType.AddMemberName("RutaExe");
                userType.AddMemberName("Icono");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 157: // System.Drawing.Image
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.MarshalByRefObject"));
                userType.StaticInitializer = StaticInitializer_157_Image;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 158: // System.MarshalByRefObject
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_158_MarshalByRefObject;
                xamlType = userType;
                break;
            case 159: // LandaBex.Views.GamesPlatformPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_159_GamesPlatformPanel;
                userType.StaticInitializer = StaticInitializer_159_GamesPlatformPanel;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 160: // LandaBex.Views.LunaPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_160_LunaPanel;
                userType.StaticInitializer = StaticInitializer_160_LunaPanel;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 161: // LandaBex.Converters.CountToVisibilityConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_161_CountToVisibilityConverter;
                userType.StaticInitializer = StaticInitializer_161_CountToVisibilityConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 162: // LandaBex.Views.PCGamePanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_162_PCGamePanel;
                userType.StaticInitializer = StaticInitializer_162_PCGamePanel;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 163: // LandaBex.Views.PerformancePanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_163_PerformancePanel;
                userType.StaticInitializer = StaticInitializer_163_PerformancePanel;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 164: // LandaBex.Converters.ServerActiveBorderBrushConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_164_ServerActiveBorderBrushConverter;
                userType.StaticInitializer = StaticInitializer_164_ServerActiveBorderBrushConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 165: // LandaBex.Converters.ServerActiveStateTextConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_165_ServerActiveStateTextConverter;
                userType.StaticInitializer = StaticInitializer_165_ServerActiveStateTextConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 166: // LandaBex.Converters.ServerActiveStateBrushConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_166_ServerActiveStateBrushConverter;
                userType.StaticInitializer = StaticInitializer_166_ServerActiveStateBrushConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 167: // LandaBex.Converters.ServerActionTextConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_167_ServerActionTextConverter;
                userType.StaticInitializer = StaticInitializer_167_ServerActionTextConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 168: // LandaBex.Converters.ServerCardOverlayBrushConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_168_ServerCardOverlayBrushConverter;
                userType.StaticInitializer = StaticInitializer_168_ServerCardOverlayBrushConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 169: // LandaBex.Converters.ServerInfoBlockBrushConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_169_ServerInfoBlockBrushConverter;
                userType.StaticInitializer = StaticInitializer_169_ServerInfoBlockBrushConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 170: // Microsoft.UI.Xaml.Media.RadialGradientBrush
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Media.XamlCompositionBrushBase"));
                userType.Activator = Activate_170_RadialGradientBrush;
                userType.StaticInitializer = StaticInitializer_170_RadialGradientBrush;
                userType.SetContentPropertyName("Microsoft.UI.Xaml.Media.RadialGradientBrush.GradientStops");
                userType.AddMemberName("GradientStops");
                userType.AddMemberName("Center");
                userType.AddMemberName("GradientOrigin");
                userType.AddMemberName("InterpolationSpace");
                userType.AddMemberName("MappingMode");
                userType.AddMemberName("RadiusX");
                userType.AddMemberName("RadiusY");
                userType.AddMemberName("SpreadMethod");
                xamlType = userType;
                break;
            case 171:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 172: // Windows.Foundation.Collections.IObservableVector`1<Microsoft.UI.Xaml.Media.GradientStop>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, null);
                userType.StaticInitializer = StaticInitializer_172_IObservableVector;
                userType.CollectionAdd = VectorAdd_172_IObservableVector;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 173:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 174:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 175: // Microsoft.UI.Composition.CompositionColorSpace
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_175_CompositionColorSpace;
                userType.AddEnumValue("Auto", global::Microsoft.UI.Composition.CompositionColorSpace.Auto);
                userType.AddEnumValue("Hsl", global::Microsoft.UI.Composition.CompositionColorSpace.Hsl);
                userType.AddEnumValue("Rgb", global::Microsoft.UI.Composition.CompositionColorSpace.Rgb);
                userType.AddEnumValue("HslLinear", global::Microsoft.UI.Composition.CompositionColorSpace.HslLinear);
                userType.AddEnumValue("RgbLinear", global::Microsoft.UI.Composition.CompositionColorSpace.RgbLinear);
                xamlType = userType;
                break;
            case 176:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 177:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 178: // LandaBex.Views.ServersPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_178_ServersPanel;
                userType.StaticInitializer = StaticInitializer_178_ServersPanel;
                userType.AddMemberName("EsAdmin");
                userType.AddMemberName("NoEsAdmin");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 179: // LandaBex.Views.SteamPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_179_SteamPanel;
                userType.StaticInitializer = StaticInitializer_179_SteamPanel;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 180: // LandaBex.Converters.PercentageConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_180_PercentageConverter;
                userType.StaticInitializer = StaticInitializer_180_PercentageConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 181: // LandaBex.Views.SteamPanel.BoolToVisibilityConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_181_BoolToVisibilityConverter;
                userType.StaticInitializer = StaticInitializer_181_BoolToVisibilityConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 182: // LandaBex.Views.TorrentsPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_182_TorrentsPanel;
                userType.StaticInitializer = StaticInitializer_182_TorrentsPanel;
                userType.AddMemberName("Archivos");
                userType.AddMemberName("TopTorrents");
                userType.AddMemberName("ArchiveOrgResults");
                userType.AddMemberName("AsignarCategoriaCommand");
                userType.AddMemberName("PageInfoText");
                userType.AddMemberName("TopPageInfoText");
                userType.AddMemberName("ArchiveStatusText");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 183: // System.Collections.ObjectModel.ObservableCollection`1<CommunityDownloadItem>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<LandaBex.Models.CommunityDownloadItem>"));
                userType.StaticInitializer = StaticInitializer_183_ObservableCollection;
                userType.CollectionAdd = VectorAdd_183_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 184: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_184_Collection;
                userType.StaticInitializer = StaticInitializer_184_Collection;
                userType.CollectionAdd = VectorAdd_184_Collection;
                xamlType = userType;
                break;
            case 185: // LandaBex.Models.CommunityDownloadItem
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_185_CommunityDownloadItem;
                userType.StaticInitializer = StaticInitializer_185_CommunityDownloadItem;
                userType.AddMemberName("IsExpanded");
                userType.AddMemberName("Descripcion");
                userType.AddMemberName("VideoUrl");
                userType.AddMemberName("TieneVariantes");
                userType.AddMemberName("YaExiste");
                userType.AddMemberName("VistaConImagen");
                userType.AddMemberName("VistaIcono");
                userType.AddMemberName("Id");
                userType.AddMemberName("Titulo");
                userType.AddMemberName("Categoria");
                userType.AddMemberName("NombreOriginal");
                userType.AddMemberName("CreadoEn");
                userType.AddMemberName("Imagen");
                userType.AddMemberName("IsLoading");
                userType.AddMemberName("Añadido");
                userType.AddMemberName("TempTorrentPath");
                userType.AddMemberName("BotonTexto");
                userType.AddMemberName("BotonHabilitado");
                userType.AddMemberName("BotonColor");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 186: // System.Collections.ObjectModel.ObservableCollection`1<ServerTorrentItem>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<LandaBex.Models.ServerTorrentItem>"));
                userType.StaticInitializer = StaticInitializer_186_ObservableCollection;
                userType.CollectionAdd = VectorAdd_186_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 187: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_187_Collection;
                userType.StaticInitializer = StaticInitializer_187_Collection;
                userType.CollectionAdd = VectorAdd_187_Collection;
                xamlType = userType;
                break;
            case 188: // LandaBex.Models.ServerTorrentItem
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_188_ServerTorrentItem;
                userType.StaticInitializer = StaticInitializer_188_ServerTorrentItem;
                userType.AddMemberName("Id");
                userType.AddMemberName("InfoHash");
                userType.AddMemberName("Title");
                userType.AddMemberName("Name");
                userType.AddMemberName("OriginalName");
                userType.AddMemberName("SearchableName");
                userType.AddMemberName("NormalizedName");
                userType.AddMemberName("MagnetUri");
                userType.AddMemberName("SizeBytes");
                userType.AddMemberName("Category");
                userType.AddMemberName("IsGame");
                userType.AddMemberName("MetadataStatus");
                userType.AddMemberName("GameDetectionStatus");
                userType.AddMemberName("GameScore");
                userType.AddMemberName("GameConfidence");
                userType.AddMemberName("Confidence");
                userType.AddMemberName("PriorityScore");
                userType.AddMemberName("FirstSeenAt");
                userType.AddMemberName("LastSeenAt");
                userType.AddMemberName("PeerCount");
                userType.AddMemberName("RecentPeerCount");
                userType.AddMemberName("Seeders");
                userType.AddMemberName("Leechers");
                userType.AddMemberName("UploaderStatus");
                userType.AddMemberName("IsTrusted");
                userType.AddMemberName("IsVip");
                userType.AddMemberName("IsPossibleFake");
                userType.AddMemberName("TrustScore");
                userType.AddMemberName("TrustReasons");
                userType.AddMemberName("ActivityScore");
                userType.AddMemberName("CoverUrl");
                userType.AddMemberName("IsProcessing");
                userType.AddMemberName("IsNotProcessing");
                userType.AddMemberName("IsDownloading");
                userType.AddMemberName("IsDownloadActionEnabled");
                userType.AddMemberName("IsPrimaryActionEnabled");
                userType.AddMemberName("DownloadButtonText");
                userType.AddMemberName("DownloadButtonFontSize");
                userType.AddMemberName("PrimaryActionText");
                userType.AddMemberName("PrimaryActionFontSize");
                userType.AddMemberName("ProcessingText");
                userType.AddMemberName("CoverImage");
                userType.AddMemberName("DisplayName");
                userType.AddMemberName("DisplaySize");
                userType.AddMemberName("ConfidenceText");
                userType.AddMemberName("PeerDisplayText");
                userType.AddMemberName("TrustText");
                userType.AddMemberName("Variants");
                userType.AddMemberName("VariantCount");
                userType.AddMemberName("HasVariants");
                userType.AddMemberName("VariantBadgeText");
                userType.AddMemberName("DetailLine");
                userType.AddMemberName("FullVariantTitle");
                userType.AddMemberName("MagnetToOpen");
                userType.AddMemberName("SeenText");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 189: // System.Nullable`1<System.DateTime>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.ValueType"));
                userType.SetBoxedType(GetXamlTypeByName("System.DateTime"));
                userType.BoxInstance = userType.BoxType<global::System.DateTime>;
                userType.StaticInitializer = StaticInitializer_189_Nullable;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 190: // System.Collections.Generic.List`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_190_List;
                userType.CollectionAdd = VectorAdd_190_List;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 191: // System.Collections.ObjectModel.ObservableCollection`1<ExternalGameSearchResultDto>
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto>"));
                userType.StaticInitializer = StaticInitializer_191_ObservableCollection;
                userType.CollectionAdd = VectorAdd_191_ObservableCollection;
                userType.SetIsReturnTypeStub();
                xamlType = userType;
                break;
            case 192: // System.Collections.ObjectModel.Collection`1
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_192_Collection;
                userType.StaticInitializer = StaticInitializer_192_Collection;
                userType.CollectionAdd = VectorAdd_192_Collection;
                xamlType = userType;
                break;
            case 193: // LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_193_ExternalGameSearchResultDto;
                userType.StaticInitializer = StaticInitializer_193_ExternalGameSearchResultDto;
                userType.AddMemberName("Source");
                userType.AddMemberName("ExternalId");
                userType.AddMemberName("Title");
                userType.AddMemberName("Description");
                userType.AddMemberName("Collection");
                userType.AddMemberName("MediaType");
                userType.AddMemberName("Year");
                userType.AddMemberName("ThumbnailUrl");
                userType.AddMemberName("ExternalUrl");
                userType.AddMemberName("TorrentUrl");
                userType.AddMemberName("RightsInfo");
                userType.AddMemberName("IsSafeCandidate");
                userType.AddMemberName("IsBlacklisted");
                userType.AddMemberName("SafeCandidateText");
                userType.AddMemberName("HasTorrent");
                userType.AddMemberName("CanDownload");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 194:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 195: // LandaBex.Views.TvPanel
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_195_TvPanel;
                userType.StaticInitializer = StaticInitializer_195_TvPanel;
                userType.AddMemberName("TvWebView");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 196: // LandaBex.Converters.EpicButtonTextConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_196_EpicButtonTextConverter;
                userType.StaticInitializer = StaticInitializer_196_EpicButtonTextConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 197: // LandaBex.Converters.EpicButtonColorConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_197_EpicButtonColorConverter;
                userType.StaticInitializer = StaticInitializer_197_EpicButtonColorConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 198: // LandaBex.Converters.EpicButtonEnabledConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_198_EpicButtonEnabledConverter;
                userType.StaticInitializer = StaticInitializer_198_EpicButtonEnabledConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 199: // LandaBex.Views.VistaInicial
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_199_VistaInicial;
                userType.StaticInitializer = StaticInitializer_199_VistaInicial;
                userType.AddMemberName("_archivos");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 200: // LandaBex.Converters.IsMineToColorConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_200_IsMineToColorConverter;
                userType.StaticInitializer = StaticInitializer_200_IsMineToColorConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 201: // LandaBex.Converters.UnreadToColorConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_201_UnreadToColorConverter;
                userType.StaticInitializer = StaticInitializer_201_UnreadToColorConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 202: // LandaBex.Converters.UnreadToBackgroundConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_202_UnreadToBackgroundConverter;
                userType.StaticInitializer = StaticInitializer_202_UnreadToBackgroundConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 203: // LandaBex.Converters.UnreadToVisibilityConverter
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.Activator = Activate_203_UnreadToVisibilityConverter;
                userType.StaticInitializer = StaticInitializer_203_UnreadToVisibilityConverter;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 204: // LandaBex.Selectors.ChatItemTemplateSelector
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                userType.Activator = Activate_204_ChatItemTemplateSelector;
                userType.StaticInitializer = StaticInitializer_204_ChatItemTemplateSelector;
                userType.AddMemberName("LinkTemplate");
                userType.AddMemberName("ImageTemplate");
                userType.AddMemberName("VideoTemplate");
                userType.AddMemberName("FileTemplate");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 205: // LandaBex.Selectors.NodeContentTemplateSelector
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                userType.Activator = Activate_205_NodeContentTemplateSelector;
                userType.StaticInitializer = StaticInitializer_205_NodeContentTemplateSelector;
                userType.AddMemberName("CanalTemplate");
                userType.AddMemberName("UsuarioTemplate");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 206:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 207: // LandaBex.Views.Popups.AddTorrentDialog
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_207_AddTorrentDialog;
                userType.AddMemberName("Titulo");
                userType.AddMemberName("ImagenPath");
                userType.AddMemberName("Compartir");
                userType.AddMemberName("TorrentPath");
                userType.AddMemberName("TipoSeleccionado");
                userType.AddMemberName("ArchivoPadreId");
                userType.AddMemberName("NoDescargar");
                userType.AddMemberName("TorrentFileOriginalPath");
                userType.AddMemberName("CategoriaSeleccionada");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 208: // LandaBex.Views.Popups.ArchivoInfo
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_208_ArchivoInfo;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 209: // LandaBex.Views.Popups.CreandoServidorPopup
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_209_CreandoServidorPopup;
                userType.AddMemberName("IsProgresoIndeterminado");
                userType.AddMemberName("Progreso");
                userType.AddMemberName("EstadoTexto");
                userType.AddMemberName("EstadoMensaje");
                userType.AddMemberName("EstadoColor");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 210: // LandaBex.Views.FullScreen
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                userType.Activator = Activate_210_FullScreen;
                userType.StaticInitializer = StaticInitializer_210_FullScreen;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 211: // LandaBex.Views.Popups.LastUpdates
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_211_LastUpdates;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 212: // Microsoft.UI.Xaml.Media.MicaBackdrop
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Media.SystemBackdrop"));
                userType.Activator = Activate_212_MicaBackdrop;
                userType.StaticInitializer = StaticInitializer_212_MicaBackdrop;
                userType.AddMemberName("Kind");
                xamlType = userType;
                break;
            case 213:
                xamlType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlSystemBaseType(typeName, type);
                break;
            case 214: // Microsoft.UI.Composition.SystemBackdrops.MicaKind
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_214_MicaKind;
                userType.AddEnumValue("Base", global::Microsoft.UI.Composition.SystemBackdrops.MicaKind.Base);
                userType.AddEnumValue("BaseAlt", global::Microsoft.UI.Composition.SystemBackdrops.MicaKind.BaseAlt);
                xamlType = userType;
                break;
            case 215: // LandaBex.Views.Popups.LunaGameWindow
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                userType.StaticInitializer = StaticInitializer_215_LunaGameWindow;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 216: // LandaBex.Views.Popups.NeoForgeModsDialog
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_216_NeoForgeModsDialog;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 217: // LandaBex.Views.Popups.PaperPluginsDialog
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_217_PaperPluginsDialog;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 218: // LandaBex.Views.Popups.PCGameEdit
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_218_PCGameEdit;
                userType.StaticInitializer = StaticInitializer_218_PCGameEdit;
                userType.AddMemberName("Nombre");
                userType.AddMemberName("Seccion");
                userType.AddMemberName("Secciones");
                userType.AddMemberName("RutaEjecutable");
                userType.AddMemberName("CarpetaInstalacion");
                userType.AddMemberName("IconPath");
                userType.AddMemberName("SitioWeb");
                userType.AddMemberName("Categoria");
                userType.AddMemberName("Argumentos");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 219: // LandaBex.Views.Popups.SeleccionarRecursoPopup
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_219_SeleccionarRecursoPopup;
                userType.AddMemberName("RecursoSeleccionado");
                userType.AddMemberName("TipoRecurso");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 220: // LandaBex.Views.Popups.SeleccionarRecursoPopup.ServerResourceDto
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Object"));
                userType.StaticInitializer = StaticInitializer_220_ServerResourceDto;
                userType.SetIsReturnTypeStub();
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 221: // LandaBex.Views.Popups.ServerResourceType
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("System.Enum"));
                userType.StaticInitializer = StaticInitializer_221_ServerResourceType;
                userType.AddEnumValue("Icon", global::LandaBex.Views.Popups.ServerResourceType.Icon);
                userType.AddEnumValue("Image", global::LandaBex.Views.Popups.ServerResourceType.Image);
                userType.AddEnumValue("Cover", global::LandaBex.Views.Popups.ServerResourceType.Cover);
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 222: // LandaBex.Views.Popups.SubirAssetPopup
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_222_SubirAssetPopup;
                userType.AddMemberName("AssetSubido");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 223: // LandaBex.Views.Popups.TvEdit
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                userType.Activator = Activate_223_TvEdit;
                userType.StaticInitializer = StaticInitializer_223_TvEdit;
                userType.AddMemberName("Nombre");
                userType.AddMemberName("Url");
                userType.AddMemberName("IconPath");
                userType.AddMemberName("Seccion");
                userType.AddMemberName("Secciones");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 224: // LandaBex.Views.Popups.VoipCommunityUsersPopup
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                userType.StaticInitializer = StaticInitializer_224_VoipCommunityUsersPopup;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 225: // LandaBex.CalmezoPanelWindow
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("WinUIEx.WindowEx"));
                userType.StaticInitializer = StaticInitializer_225_CalmezoPanelWindow;
                userType.SetContentPropertyName("WinUIEx.WindowEx.WindowContent");
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 226: // LandaBex.GoogleLoginWindow
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                userType.Activator = Activate_226_GoogleLoginWindow;
                userType.StaticInitializer = StaticInitializer_226_GoogleLoginWindow;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            case 227: // LandaBex.MicrosoftLoginWindow
                userType = new global::LandaBex.LandaBex_XamlTypeInfo.XamlUserType(this, typeName, type, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                userType.Activator = Activate_227_MicrosoftLoginWindow;
                userType.StaticInitializer = StaticInitializer_227_MicrosoftLoginWindow;
                userType.SetIsLocalType();
                xamlType = userType;
                break;
            }
            return xamlType;
        }
    }
}

#pragma warning restore 1591
