namespace LandaBex.LandaBex_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable == null)
            {
                InitTypeTables();
            }
            for (int i=0; i<_typeNameTable.Length; i++)
            {
                if (global::System.String.CompareOrdinal(_typeNameTable[i], typeName)==0)
                {
                    return i;
                }
            }
            return -1;
        }

        private int LookupTypeIndexByType(global::System.Type type)
        {
            if (_typeTable == null)
            {
                InitTypeTables();
            }
            for (int i=0; i<_typeTable.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            return -1;
        }

        object Activate_0_XamlControlsResources() => new global::Microsoft.UI.Xaml.Controls.XamlControlsResources();
        object Activate_5_WindowEx() => new global::WinUIEx.WindowEx();
        object Activate_17_MainWindow() => new MainWindow();
        object Activate_18_VoipPanel() => new global::LandaBex.Views.Panels.VoipPanel();
        object Activate_24_ProgressBar() => new global::Microsoft.UI.Xaml.Controls.ProgressBar();
        object Activate_28_DataGrid() => new global::CommunityToolkit.WinUI.UI.Controls.DataGrid();
        object Activate_34_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn>();
        object Activate_35_Collection() => new global::System.Collections.ObjectModel.Collection<global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn>();
        object Activate_50_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::Microsoft.UI.Xaml.Style>();
        object Activate_51_Collection() => new global::System.Collections.ObjectModel.Collection<global::Microsoft.UI.Xaml.Style>();
        object Activate_53_DataGridTextColumn() => new global::CommunityToolkit.WinUI.UI.Controls.DataGridTextColumn();
        object Activate_58_BurningCrusade() => new global::LandaBex.Views.GamePanels.BurningCrusade();
        object Activate_59_TabView() => new global::Microsoft.UI.Xaml.Controls.TabView();
        object Activate_65_TabViewItem() => new global::Microsoft.UI.Xaml.Controls.TabViewItem();
        object Activate_68_TabViewItemTemplateSettings() => new global::Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings();
        object Activate_69_NumberBox() => new global::Microsoft.UI.Xaml.Controls.NumberBox();
        object Activate_77_ProgressRing() => new global::Microsoft.UI.Xaml.Controls.ProgressRing();
        object Activate_79_CanvasControl() => new global::Microsoft.Graphics.Canvas.UI.Xaml.CanvasControl();
        object Activate_81_CanvasDevice() => new global::Microsoft.Graphics.Canvas.CanvasDevice();
        object Activate_84_Minecraft() => new global::LandaBex.Views.GamePanels.Minecraft();
        object Activate_85_EstadoServidorToBrushConverter() => new global::WinIU3_Dalletro_Launcher.Helpers.Converters.EstadoServidorToBrushConverter();
        object Activate_86_InverseBoolToVisibilityConverter() => new global::LandaBex.Helpers.Converters.InverseBoolToVisibilityConverter();
        object Activate_88_PersonPicture() => new global::Microsoft.UI.Xaml.Controls.PersonPicture();
        object Activate_90_Contact() => new global::Windows.ApplicationModel.Contacts.Contact();
        object Activate_92_ComunidadView() => new global::LandaBex.Views.Panels.ComunidadView();
        object Activate_93_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<PostViewModel>();
        object Activate_94_Collection() => new global::System.Collections.ObjectModel.Collection<PostViewModel>();
        object Activate_95_PostViewModel() => new PostViewModel();
        object Activate_96_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.Comunidad.ComentarioViewModel>();
        object Activate_97_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.Comunidad.ComentarioViewModel>();
        object Activate_98_ComentarioViewModel() => new global::LandaBex.Models.Comunidad.ComentarioViewModel();
        object Activate_103_BoolToVisibilityConverter() => new global::LandaBex.Helpers.Converters.BoolToVisibilityConverter();
        object Activate_104_ColorPicker() => new global::Microsoft.UI.Xaml.Controls.ColorPicker();
        object Activate_109_ItemsRepeater() => new global::Microsoft.UI.Xaml.Controls.ItemsRepeater();
        object Activate_112_ItemCollectionTransitionProvider() => new global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider();
        object Activate_114_StackLayout() => new global::Microsoft.UI.Xaml.Controls.StackLayout();
        object Activate_115_VirtualizingLayout() => new global::Microsoft.UI.Xaml.Controls.VirtualizingLayout();
        object Activate_117_UniformGridLayout() => new global::Microsoft.UI.Xaml.Controls.UniformGridLayout();
        object Activate_121_ConfigPanel() => new global::LandaBex.Views.Panels.ConfigPanel();
        object Activate_122_FolderIconConverter() => new global::LandaBex.Helpers.Converters.FolderIconConverter();
        object Activate_123_FolderColorConverter() => new global::LandaBex.Helpers.Converters.FolderColorConverter();
        object Activate_124_ExtensionColorConverter() => new global::LandaBex.Helpers.Converters.ExtensionColorConverter();
        object Activate_125_TreeView() => new global::Microsoft.UI.Xaml.Controls.TreeView();
        object Activate_130_TreeViewNode() => new global::Microsoft.UI.Xaml.Controls.TreeViewNode();
        object Activate_131_CreateServerPanel() => new global::LandaBex.Views.Panels.CreateServerPanel();
        object Activate_132_CrearServidorDto() => new global::LandaBex.Domain.CrearServidorDto();
        object Activate_133_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<string>();
        object Activate_134_Collection() => new global::System.Collections.ObjectModel.Collection<string>();
        object Activate_135_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Domain.FileTreeNodeDto>();
        object Activate_136_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Domain.FileTreeNodeDto>();
        object Activate_137_FileTreeNodeDto() => new global::LandaBex.Domain.FileTreeNodeDto();
        object Activate_139_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Domain.ServidorResumenDto>();
        object Activate_140_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Domain.ServidorResumenDto>();
        object Activate_141_ServidorResumenDto() => new global::LandaBex.Domain.ServidorResumenDto();
        object Activate_142_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.Steam.SteamAppComboItem>();
        object Activate_143_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.Steam.SteamAppComboItem>();
        object Activate_144_SteamAppComboItem() => new global::LandaBex.Models.Steam.SteamAppComboItem();
        object Activate_145_WebView2() => new global::Microsoft.UI.Xaml.Controls.WebView2();
        object Activate_148_EmulatorPanel() => new global::LandaBex.Views.Panels.EmulatorPanel();
        object Activate_149_ImageToBitmapImageConverter() => new global::LandaBex.Helpers.Converters.ImageToBitmapImageConverter();
        object Activate_150_EpicGamesPanel() => new global::LandaBex.Views.Panels.EpicGamesPanel();
        object Activate_151_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.EpicGameViewModel>();
        object Activate_152_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.EpicGameViewModel>();
        object Activate_153_EpicGameViewModel() => new global::LandaBex.Models.EpicGameViewModel();
        object Activate_156_LunaPanel() => new global::LandaBex.Views.Panels.LunaPanel();
        object Activate_157_CountToVisibilityConverter() => new global::LandaBex.Helpers.Converters.CountToVisibilityConverter();
        object Activate_158_PCGamePanel() => new global::LandaBex.Views.Panels.PCGamePanel();
        object Activate_159_ServersPanel() => new global::LandaBex.Views.Panels.ServersPanel();
        object Activate_160_SteamPanel() => new global::LandaBex.Views.Panels.SteamPanel();
        object Activate_161_PercentageConverter() => new global::LandaBex.Converters.PercentageConverter();
        object Activate_162_BoolToVisibilityConverter() => new global::LandaBex.Models.BoolToVisibilityConverter();
        object Activate_163_TorrentsPanel() => new global::LandaBex.Views.Panels.TorrentsPanel();
        object Activate_164_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem>();
        object Activate_165_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.CommunityDownloadItem>();
        object Activate_166_CommunityDownloadItem() => new global::LandaBex.Models.CommunityDownloadItem();
        object Activate_168_TvPanel() => new global::LandaBex.Views.Panels.TvPanel();
        object Activate_169_EpicButtonTextConverter() => new global::LandaBex.Helpers.EpicGames.EpicButtonTextConverter();
        object Activate_170_EpicButtonColorConverter() => new global::LandaBex.Helpers.EpicGames.EpicButtonColorConverter();
        object Activate_171_EpicButtonEnabledConverter() => new global::LandaBex.Helpers.EpicGames.EpicButtonEnabledConverter();
        object Activate_172_VistaInicial() => new global::LandaBex.Views.Panels.VistaInicial();
        object Activate_173_IsMineToColorConverter() => new global::LandaBex.Helpers.Converters.IsMineToColorConverter();
        object Activate_174_UnreadToColorConverter() => new global::LandaBex.Helpers.Converters.UnreadToColorConverter();
        object Activate_175_UnreadToBackgroundConverter() => new global::LandaBex.Helpers.Converters.UnreadToBackgroundConverter();
        object Activate_176_UnreadToVisibilityConverter() => new global::LandaBex.Helpers.Converters.UnreadToVisibilityConverter();
        object Activate_177_ChatItemTemplateSelector() => new global::LandaBex.Helpers.Converters.ChatItemTemplateSelector();
        object Activate_178_NodeContentTemplateSelector() => new global::LandaBex.Views.Panels.NodeContentTemplateSelector();
        object Activate_183_FullScreen() => new global::LandaBex.Views.Popups.FullScreen();
        object Activate_185_MicaBackdrop() => new global::Microsoft.UI.Xaml.Media.MicaBackdrop();
        object Activate_189_PCGameEdit() => new global::LandaBex.Views.Popups.PCGameEdit();
        object Activate_191_ServerResourceDto() => new global::LandaBex.Domain.ServerResourceDto();
        object Activate_194_TvEdit() => new global::LandaBex.Views.Popups.TvEdit();
        object Activate_195_GoogleLoginWindow() => new global::WinIU3_Dalletro_Launcher.Views.Windows.GoogleLoginWindow();

        private void StaticInitializer_0_XamlControlsResources() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.XamlControlsResources).TypeHandle);
        private void StaticInitializer_5_WindowEx() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.WindowEx).TypeHandle);
        private void StaticInitializer_9_AppWindow() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindow).TypeHandle);
        private void StaticInitializer_10_Icon() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.Icon).TypeHandle);
        private void StaticInitializer_11_WindowState() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.WindowState).TypeHandle);
        private void StaticInitializer_12_Enum() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Enum).TypeHandle);
        private void StaticInitializer_13_ValueType() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.ValueType).TypeHandle);
        private void StaticInitializer_14_AppWindowPresenter() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindowPresenter).TypeHandle);
        private void StaticInitializer_15_AppWindowPresenterKind() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Windowing.AppWindowPresenterKind).TypeHandle);
        private void StaticInitializer_16_SystemBackdrop() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinUIEx.SystemBackdrop).TypeHandle);
        private void StaticInitializer_17_MainWindow() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::MainWindow).TypeHandle);
        private void StaticInitializer_18_VoipPanel() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Views.Panels.VoipPanel).TypeHandle);
        private void StaticInitializer_21_GoogleConfirmDialog() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinIU3_Dalletro_Launcher.Views.Dialogs.GoogleConfirmDialog).TypeHandle);
        private void StaticInitializer_24_ProgressBar() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressBar).TypeHandle);
        private void StaticInitializer_26_ProgressBarTemplateSettings() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressBarTemplateSettings).TypeHandle);
        private void StaticInitializer_28_DataGrid() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGrid).TypeHandle);
        private void StaticInitializer_30_DataGridHeadersVisibility() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridHeadersVisibility).TypeHandle);
        private void StaticInitializer_32_DataGridGridLinesVisibility() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridGridLinesVisibility).TypeHandle);
        private void StaticInitializer_33_DataGridSelectionMode() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridSelectionMode).TypeHandle);
        private void StaticInitializer_34_ObservableCollection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.ObservableCollection<global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn>).TypeHandle);
        private void StaticInitializer_35_Collection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.Collection<global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn>).TypeHandle);
        private void StaticInitializer_36_DataGridColumn() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn).TypeHandle);
        private void StaticInitializer_40_Nullable() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Nullable<global::CommunityToolkit.WinUI.UI.Controls.DataGridSortDirection>).TypeHandle);
        private void StaticInitializer_41_DataGridSortDirection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridSortDirection).TypeHandle);
        private void StaticInitializer_43_DataGridLength() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridLength).TypeHandle);
        private void StaticInitializer_44_DataGridClipboardCopyMode() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridClipboardCopyMode).TypeHandle);
        private void StaticInitializer_47_IEnumerable() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.IEnumerable).TypeHandle);
        private void StaticInitializer_49_DataGridRowDetailsVisibilityMode() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridRowDetailsVisibilityMode).TypeHandle);
        private void StaticInitializer_50_ObservableCollection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.ObservableCollection<global::Microsoft.UI.Xaml.Style>).TypeHandle);
        private void StaticInitializer_51_Collection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.Collection<global::Microsoft.UI.Xaml.Style>).TypeHandle);
        private void StaticInitializer_52_IList() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.IList).TypeHandle);
        private void StaticInitializer_53_DataGridTextColumn() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridTextColumn).TypeHandle);
        private void StaticInitializer_54_DataGridBoundColumn() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::CommunityToolkit.WinUI.UI.Controls.DataGridBoundColumn).TypeHandle);
        private void StaticInitializer_56_FontStyle() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.UI.Text.FontStyle).TypeHandle);
        private void StaticInitializer_57_FontWeight() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.UI.Text.FontWeight).TypeHandle);
        private void StaticInitializer_58_BurningCrusade() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Views.GamePanels.BurningCrusade).TypeHandle);
        private void StaticInitializer_59_TabView() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabView).TypeHandle);
        private void StaticInitializer_60_IList() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IList<object>).TypeHandle);
        private void StaticInitializer_61_ICommand() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Windows.Input.ICommand).TypeHandle);
        private void StaticInitializer_62_TabViewCloseButtonOverlayMode() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode).TypeHandle);
        private void StaticInitializer_64_TabViewWidthMode() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabViewWidthMode).TypeHandle);
        private void StaticInitializer_65_TabViewItem() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabViewItem).TypeHandle);
        private void StaticInitializer_68_TabViewItemTemplateSettings() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings).TypeHandle);
        private void StaticInitializer_69_NumberBox() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBox).TypeHandle);
        private void StaticInitializer_70_INumberFormatter2() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.Globalization.NumberFormatting.INumberFormatter2).TypeHandle);
        private void StaticInitializer_73_NumberBoxSpinButtonPlacementMode() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode).TypeHandle);
        private void StaticInitializer_75_NumberBoxValidationMode() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode).TypeHandle);
        private void StaticInitializer_76_DefaultGamePanel() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinIU3_Dalletro_Launcher.Views.GamePanels.DefaultGamePanel).TypeHandle);
        private void StaticInitializer_77_ProgressRing() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing).TypeHandle);
        private void StaticInitializer_78_ProgressRingTemplateSettings() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings).TypeHandle);
        private void StaticInitializer_79_CanvasControl() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.Graphics.Canvas.UI.Xaml.CanvasControl).TypeHandle);
        private void StaticInitializer_80_Color() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.UI.Color).TypeHandle);
        private void StaticInitializer_81_CanvasDevice() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.Graphics.Canvas.CanvasDevice).TypeHandle);
        private void StaticInitializer_84_Minecraft() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Views.GamePanels.Minecraft).TypeHandle);
        private void StaticInitializer_85_EstadoServidorToBrushConverter() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinIU3_Dalletro_Launcher.Helpers.Converters.EstadoServidorToBrushConverter).TypeHandle);
        private void StaticInitializer_86_InverseBoolToVisibilityConverter() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Helpers.Converters.InverseBoolToVisibilityConverter).TypeHandle);
        private void StaticInitializer_87_Linkify() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Helpers.Linkify).TypeHandle);
        private void StaticInitializer_88_PersonPicture() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.PersonPicture).TypeHandle);
        private void StaticInitializer_90_Contact() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.ApplicationModel.Contacts.Contact).TypeHandle);
        private void StaticInitializer_91_PersonPictureTemplateSettings() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.PersonPictureTemplateSettings).TypeHandle);
        private void StaticInitializer_92_ComunidadView() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Views.Panels.ComunidadView).TypeHandle);
        private void StaticInitializer_93_ObservableCollection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.ObservableCollection<PostViewModel>).TypeHandle);
        private void StaticInitializer_94_Collection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.Collection<PostViewModel>).TypeHandle);
        private void StaticInitializer_95_PostViewModel() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::PostViewModel).TypeHandle);
        private void StaticInitializer_96_ObservableCollection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.Comunidad.ComentarioViewModel>).TypeHandle);
        private void StaticInitializer_97_Collection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.Comunidad.ComentarioViewModel>).TypeHandle);
        private void StaticInitializer_98_ComentarioViewModel() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Models.Comunidad.ComentarioViewModel).TypeHandle);
        private void StaticInitializer_100_DateTime() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.DateTime).TypeHandle);
        private void StaticInitializer_101_IEnumerable() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Collections.Generic.IEnumerable<global::Microsoft.UI.Xaml.Documents.Inline>).TypeHandle);
        private void StaticInitializer_103_BoolToVisibilityConverter() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Helpers.Converters.BoolToVisibilityConverter).TypeHandle);
        private void StaticInitializer_104_ColorPicker() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ColorPicker).TypeHandle);
        private void StaticInitializer_105_ColorSpectrumShape() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ColorSpectrumShape).TypeHandle);
        private void StaticInitializer_106_ColorSpectrumComponents() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ColorSpectrumComponents).TypeHandle);
        private void StaticInitializer_108_Nullable() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Nullable<global::Windows.UI.Color>).TypeHandle);
        private void StaticInitializer_109_ItemsRepeater() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ItemsRepeater).TypeHandle);
        private void StaticInitializer_111_Layout() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.Layout).TypeHandle);
        private void StaticInitializer_112_ItemCollectionTransitionProvider() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider).TypeHandle);
        private void StaticInitializer_113_ItemsSourceView() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ItemsSourceView).TypeHandle);
        private void StaticInitializer_114_StackLayout() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.StackLayout).TypeHandle);
    }
}
