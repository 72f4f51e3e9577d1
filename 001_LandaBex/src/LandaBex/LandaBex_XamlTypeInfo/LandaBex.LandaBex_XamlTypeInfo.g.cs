namespace LandaBex.LandaBex_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private int LookupTypeIndexByName(string typeName)
        {
            if (_typeNameTable == null) InitTypeTables();
            for (int i = 0; i < _typeNameTable!.Length; i++)
            {
                if (string.CompareOrdinal(_typeNameTable[i], typeName) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
        private int LookupTypeIndexByType(global::System.Type type)
        {
            if (_typeTable == null) InitTypeTables();
            for (int i = 0; i < _typeTable!.Length; i++)
            {
                if (type == _typeTable[i])
                {
                    return i;
                }
            }
            return -1;
        }

        private object? Activate_0_XamlControlsResources() => new global::Microsoft.UI.Xaml.Controls.XamlControlsResources();
        private object? Activate_5_WindowEx() => new global::WinUIEx.WindowEx();
        private object? Activate_17_MainWindow() => new global::LandaBex.MainWindow();
        private object? Activate_18_VoipPanel() => new global::LandaBex.Views.Panels.VoipPanel();
        private object? Activate_24_ProgressBar() => new global::Microsoft.UI.Xaml.Controls.ProgressBar();
        private object? Activate_28_DataGrid() => new global::CommunityToolkit.WinUI.UI.Controls.DataGrid();
        private object? Activate_34_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn>();
        private object? Activate_35_Collection() => new global::System.Collections.ObjectModel.Collection<global::CommunityToolkit.WinUI.UI.Controls.DataGridColumn>();
        private object? Activate_50_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::Microsoft.UI.Xaml.Style>();
        private object? Activate_51_Collection() => new global::System.Collections.ObjectModel.Collection<global::Microsoft.UI.Xaml.Style>();
        private object? Activate_53_DataGridTextColumn() => new global::CommunityToolkit.WinUI.UI.Controls.DataGridTextColumn();
        private object? Activate_58_BurningCrusade() => new global::LandaBex.Views.GamePanels.BurningCrusade();
        private object? Activate_59_TabView() => new global::Microsoft.UI.Xaml.Controls.TabView();
        private object? Activate_65_TabViewItem() => new global::Microsoft.UI.Xaml.Controls.TabViewItem();
        private object? Activate_68_TabViewItemTemplateSettings() => new global::Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings();
        private object? Activate_69_NumberBox() => new global::Microsoft.UI.Xaml.Controls.NumberBox();
        private object? Activate_77_WebView2() => new global::Microsoft.UI.Xaml.Controls.WebView2();
        private object? Activate_82_CanvasControl() => new global::Microsoft.Graphics.Canvas.UI.Xaml.CanvasControl();
        private object? Activate_83_CanvasDevice() => new global::Microsoft.Graphics.Canvas.CanvasDevice();
        private object? Activate_86_Expander() => new global::Microsoft.UI.Xaml.Controls.Expander();
        private object? Activate_89_ProgressRing() => new global::Microsoft.UI.Xaml.Controls.ProgressRing();
        private object? Activate_91_Minecraft() => new global::LandaBex.Views.GamePanels.Minecraft();
        private object? Activate_92_EstadoServidorToBrushConverter() => new global::WinIU3_Dalletro_Launcher.Helpers.Converters.EstadoServidorToBrushConverter();
        private object? Activate_93_BoolToVisibilityConverter() => new global::LandaBex.Helpers.Converters.BoolToVisibilityConverter();
        private object? Activate_94_InverseBoolToVisibilityConverter() => new global::LandaBex.Helpers.Converters.InverseBoolToVisibilityConverter();
        private object? Activate_96_PersonPicture() => new global::Microsoft.UI.Xaml.Controls.PersonPicture();
        private object? Activate_98_Contact() => new global::Windows.ApplicationModel.Contacts.Contact();
        private object? Activate_100_ComunidadView() => new global::LandaBex.Views.Panels.ComunidadView();
        private object? Activate_101_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::PostViewModel>();
        private object? Activate_102_Collection() => new global::System.Collections.ObjectModel.Collection<global::PostViewModel>();
        private object? Activate_103_PostViewModel() => new global::PostViewModel();
        private object? Activate_104_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.Comunidad.ComentarioViewModel>();
        private object? Activate_105_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.Comunidad.ComentarioViewModel>();
        private object? Activate_106_ComentarioViewModel() => new global::LandaBex.Models.Comunidad.ComentarioViewModel();
        private object? Activate_111_ColorPicker() => new global::Microsoft.UI.Xaml.Controls.ColorPicker();
        private object? Activate_116_ItemsRepeater() => new global::Microsoft.UI.Xaml.Controls.ItemsRepeater();
        private object? Activate_118_ItemCollectionTransitionProvider() => new global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider();
        private object? Activate_120_StackLayout() => new global::Microsoft.UI.Xaml.Controls.StackLayout();
        private object? Activate_121_VirtualizingLayout() => new global::Microsoft.UI.Xaml.Controls.VirtualizingLayout();
        private object? Activate_123_UniformGridLayout() => new global::Microsoft.UI.Xaml.Controls.UniformGridLayout();
        private object? Activate_127_ConfigPanel() => new global::LandaBex.Views.Panels.ConfigPanel();
        private object? Activate_128_FolderIconConverter() => new global::LandaBex.Helpers.Converters.FolderIconConverter();
        private object? Activate_129_FolderColorConverter() => new global::LandaBex.Helpers.Converters.FolderColorConverter();
        private object? Activate_130_ExtensionColorConverter() => new global::LandaBex.Helpers.Converters.ExtensionColorConverter();
        private object? Activate_131_TreeView() => new global::Microsoft.UI.Xaml.Controls.TreeView();
        private object? Activate_136_TreeViewNode() => new global::Microsoft.UI.Xaml.Controls.TreeViewNode();
        private object? Activate_137_CreateServerPanel() => new global::LandaBex.Views.Panels.CreateServerPanel();
        private object? Activate_138_CrearServidorDto() => new global::LandaBex.Domain.CrearServidorDto();
        private object? Activate_139_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<string>();
        private object? Activate_140_Collection() => new global::System.Collections.ObjectModel.Collection<string>();
        private object? Activate_141_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Domain.FileTreeNodeDto>();
        private object? Activate_142_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Domain.FileTreeNodeDto>();
        private object? Activate_143_FileTreeNodeDto() => new global::LandaBex.Domain.FileTreeNodeDto();
        private object? Activate_145_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Domain.ServidorResumenDto>();
        private object? Activate_146_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Domain.ServidorResumenDto>();
        private object? Activate_147_ServidorResumenDto() => new global::LandaBex.Domain.ServidorResumenDto();
        private object? Activate_148_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.Steam.SteamAppComboItem>();
        private object? Activate_149_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.Steam.SteamAppComboItem>();
        private object? Activate_150_SteamAppComboItem() => new global::LandaBex.Models.Steam.SteamAppComboItem();
        private object? Activate_151_EmulatorPanel() => new global::LandaBex.Views.Panels.EmulatorPanel();
        private object? Activate_152_ImageToBitmapImageConverter() => new global::LandaBex.Helpers.Converters.ImageToBitmapImageConverter();
        private object? Activate_153_EpicGamesPanel() => new global::LandaBex.Views.Panels.EpicGamesPanel();
        private object? Activate_154_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.EpicGameViewModel>();
        private object? Activate_155_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.EpicGameViewModel>();
        private object? Activate_156_EpicGameViewModel() => new global::LandaBex.Models.EpicGameViewModel();
        private object? Activate_159_GamesPlatformPanel() => new global::LandaBex.Views.Panels.GamesPlatformPanel();
        private object? Activate_160_LunaPanel() => new global::LandaBex.Views.Panels.LunaPanel();
        private object? Activate_161_CountToVisibilityConverter() => new global::LandaBex.Helpers.Converters.CountToVisibilityConverter();
        private object? Activate_162_PCGamePanel() => new global::LandaBex.Views.Panels.PCGamePanel();
        private object? Activate_163_PerformancePanel() => new global::LandaBex.Views.Panels.PerformancePanel();
        private object? Activate_164_ServerActiveBorderBrushConverter() => new global::LandaBex.Helpers.Converters.ServerActiveBorderBrushConverter();
        private object? Activate_165_ServerActiveStateTextConverter() => new global::LandaBex.Helpers.Converters.ServerActiveStateTextConverter();
        private object? Activate_166_ServerActiveStateBrushConverter() => new global::LandaBex.Helpers.Converters.ServerActiveStateBrushConverter();
        private object? Activate_167_ServerActionTextConverter() => new global::LandaBex.Helpers.Converters.ServerActionTextConverter();
        private object? Activate_168_ServerCardOverlayBrushConverter() => new global::LandaBex.Helpers.Converters.ServerCardOverlayBrushConverter();
        private object? Activate_169_ServerInfoBlockBrushConverter() => new global::LandaBex.Helpers.Converters.ServerInfoBlockBrushConverter();
        private object? Activate_170_RadialGradientBrush() => new global::Microsoft.UI.Xaml.Media.RadialGradientBrush();
        private object? Activate_178_ServersPanel() => new global::LandaBex.Views.Panels.ServersPanel();
        private object? Activate_179_SteamPanel() => new global::LandaBex.Views.Panels.SteamPanel();
        private object? Activate_180_PercentageConverter() => new global::LandaBex.Converters.PercentageConverter();
        private object? Activate_181_BoolToVisibilityConverter() => new global::LandaBex.Models.BoolToVisibilityConverter();
        private object? Activate_182_TorrentsPanel() => new global::LandaBex.Views.Panels.TorrentsPanel();
        private object? Activate_183_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem>();
        private object? Activate_184_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.CommunityDownloadItem>();
        private object? Activate_185_CommunityDownloadItem() => new global::LandaBex.Models.CommunityDownloadItem();
        private object? Activate_186_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.ServerTorrentItem>();
        private object? Activate_187_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.ServerTorrentItem>();
        private object? Activate_188_ServerTorrentItem() => new global::LandaBex.Models.ServerTorrentItem();
        private object? Activate_190_List() => new global::System.Collections.Generic.List<global::LandaBex.Models.ServerTorrentItem>();
        private object? Activate_191_ObservableCollection() => new global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto>();
        private object? Activate_192_Collection() => new global::System.Collections.ObjectModel.Collection<global::LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto>();
        private object? Activate_193_ExternalGameSearchResultDto() => new global::LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto();
        private object? Activate_195_TvPanel() => new global::LandaBex.Views.Panels.TvPanel();
        private object? Activate_196_EpicButtonTextConverter() => new global::LandaBex.Helpers.EpicGames.EpicButtonTextConverter();
        private object? Activate_197_EpicButtonColorConverter() => new global::LandaBex.Helpers.EpicGames.EpicButtonColorConverter();
        private object? Activate_198_EpicButtonEnabledConverter() => new global::LandaBex.Helpers.EpicGames.EpicButtonEnabledConverter();
        private object? Activate_199_VistaInicial() => new global::LandaBex.Views.Panels.VistaInicial();
        private object? Activate_200_IsMineToColorConverter() => new global::LandaBex.Helpers.Converters.IsMineToColorConverter();
        private object? Activate_201_UnreadToColorConverter() => new global::LandaBex.Helpers.Converters.UnreadToColorConverter();
        private object? Activate_202_UnreadToBackgroundConverter() => new global::LandaBex.Helpers.Converters.UnreadToBackgroundConverter();
        private object? Activate_203_UnreadToVisibilityConverter() => new global::LandaBex.Helpers.Converters.UnreadToVisibilityConverter();
        private object? Activate_204_ChatItemTemplateSelector() => new global::LandaBex.Helpers.Converters.ChatItemTemplateSelector();
        private object? Activate_205_NodeContentTemplateSelector() => new global::LandaBex.Views.Panels.NodeContentTemplateSelector();
        private object? Activate_210_FullScreen() => new global::LandaBex.Views.Popups.FullScreen();
        private object? Activate_212_MicaBackdrop() => new global::Microsoft.UI.Xaml.Media.MicaBackdrop();
        private object? Activate_218_PCGameEdit() => new global::LandaBex.Views.Popups.PCGameEdit();
        private object? Activate_220_ServerResourceDto() => new global::LandaBex.Domain.ServerResourceDto();
        private object? Activate_223_TvEdit() => new global::LandaBex.Views.Popups.TvEdit();
        private object? Activate_226_GoogleLoginWindow() => new global::WinIU3_Dalletro_Launcher.Views.Windows.GoogleLoginWindow();
        private object? Activate_227_MicrosoftLoginWindow() => new global::WinIU3_Dalletro_Launcher.Views.Windows.MicrosoftLoginWindow();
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
        private void StaticInitializer_17_MainWindow() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.MainWindow).TypeHandle);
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
        private void StaticInitializer_77_WebView2() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.WebView2).TypeHandle);
        private void StaticInitializer_79_Color() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.UI.Color).TypeHandle);
        private void StaticInitializer_80_CoreWebView2() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.Web.WebView2.Core.CoreWebView2).TypeHandle);
        private void StaticInitializer_81_Uri() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::System.Uri).TypeHandle);
        private void StaticInitializer_82_CanvasControl() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.Graphics.Canvas.UI.Xaml.CanvasControl).TypeHandle);
        private void StaticInitializer_83_CanvasDevice() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.Graphics.Canvas.CanvasDevice).TypeHandle);
        private void StaticInitializer_86_Expander() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.Expander).TypeHandle);
        private void StaticInitializer_87_ExpandDirection() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ExpandDirection).TypeHandle);
        private void StaticInitializer_88_ExpanderTemplateSettings() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ExpanderTemplateSettings).TypeHandle);
        private void StaticInitializer_89_ProgressRing() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRing).TypeHandle);
        private void StaticInitializer_90_ProgressRingTemplateSettings() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.ProgressRingTemplateSettings).TypeHandle);
        private void StaticInitializer_91_Minecraft() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Views.GamePanels.Minecraft).TypeHandle);
        private void StaticInitializer_92_EstadoServidorToBrushConverter() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::WinIU3_Dalletro_Launcher.Helpers.Converters.EstadoServidorToBrushConverter).TypeHandle);
        private void StaticInitializer_93_BoolToVisibilityConverter() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Helpers.Converters.BoolToVisibilityConverter).TypeHandle);
        private void StaticInitializer_94_InverseBoolToVisibilityConverter() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Helpers.Converters.InverseBoolToVisibilityConverter).TypeHandle);
        private void StaticInitializer_95_Linkify() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::LandaBex.Helpers.Linkify).TypeHandle);
        private void StaticInitializer_96_PersonPicture() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.PersonPicture).TypeHandle);
        private void StaticInitializer_98_Contact() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Windows.ApplicationModel.Contacts.Contact).TypeHandle);
        private void StaticInitializer_99_PersonPictureTemplateSettings() => global::System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(global::Microsoft.UI.Xaml.Controls.PersonPictureTemplateSettings).TypeHandle);
    }
}
