#pragma warning disable 1591

namespace LandaBex.Views.Panels
{
    /// <summary>
    /// TorrentsPanel.
    /// </summary>
    public sealed partial class TorrentsPanel : global::Microsoft.UI.Xaml.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(typeof(WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_PerformancePanel_PerformancePanel_obj27_BindingsWinRTTypeDetails))]
        private partial class TorrentsPanel_obj56_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            ITorrentsPanel_Bindings
        {
            private global::LandaBex.Models.ServerTorrentItem dataRoot;
            private bool initialized = false;
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);
    
            private bool removedDataContextHandler = false;
    
            // Resources
            private global::Microsoft.UI.Xaml.ResourceDictionary localResources;
            private System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot;
            // Fields for each control that has bindings.
            private System.WeakReference obj56;
            private global::Microsoft.UI.Xaml.Controls.Border obj57;
            private global::Microsoft.UI.Xaml.Controls.ProgressRing obj58;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj59;
            private global::Microsoft.UI.Xaml.Controls.Button obj60;
            private global::Microsoft.UI.Xaml.Controls.Button obj61;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj62;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj63;
            private global::Microsoft.UI.Xaml.Controls.Border obj64;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj65;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj66;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj67;
            private global::Microsoft.UI.Xaml.Controls.Image obj68;
            private global::Microsoft.UI.Xaml.Controls.Image obj69;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj70;
            private global::Microsoft.UI.Xaml.Controls.Border obj71;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj72;

            // Static fields for each binding's enabled/disabled state
            private static bool isobj56TagDisabled;
            private static bool isobj57VisibilityDisabled;
            private static bool isobj58IsActiveDisabled;
            private static bool isobj59TextDisabled;
            private static bool isobj60ContentDisabled;
            private static bool isobj60TagDisabled;
            private static bool isobj60IsEnabledDisabled;
            private static bool isobj60FontSizeDisabled;
            private static bool isobj61TagDisabled;
            private static bool isobj61IsEnabledDisabled;
            private static bool isobj62TextDisabled;
            private static bool isobj63TextDisabled;
            private static bool isobj64TagDisabled;
            private static bool isobj65TextDisabled;
            private static bool isobj66TextDisabled;
            private static bool isobj67TextDisabled;
            private static bool isobj68SourceDisabled;
            private static bool isobj69SourceDisabled;
            private static bool isobj70TextDisabled;
            private static bool isobj71VisibilityDisabled;
            private static bool isobj72TextDisabled;

            private TorrentsPanel_obj56_BindingsTracking bindingsTracking;
      
            public TorrentsPanel_obj56_Bindings()
            {
                bindingsTracking = new TorrentsPanel_obj56_BindingsTracking(this);
            }

            /// <summary>
            /// Disable
            /// </summary>
            // Disable( int lineNumber, int columnNumber)
            public void Disable(int lineNumber, int columnNumber)
            {
                if (lineNumber == 535 && columnNumber == 45){
                    isobj56TagDisabled = true;
                } else if (lineNumber == 706 && columnNumber == 53){
                    isobj57VisibilityDisabled = true;
                } else if (lineNumber == 712 && columnNumber == 67){
                    isobj58IsActiveDisabled = true;
                } else if (lineNumber == 714 && columnNumber == 64){
                    isobj59TextDisabled = true;
                } else if (lineNumber == 680 && columnNumber == 57){
                    isobj60ContentDisabled = true;
                } else if (lineNumber == 681 && columnNumber == 57){
                    isobj60TagDisabled = true;
                } else if (lineNumber == 683 && columnNumber == 57){
                    isobj60IsEnabledDisabled = true;
                } else if (lineNumber == 686 && columnNumber == 57){
                    isobj60FontSizeDisabled = true;
                } else if (lineNumber == 692 && columnNumber == 57){
                    isobj61TagDisabled = true;
                } else if (lineNumber == 694 && columnNumber == 57){
                    isobj61IsEnabledDisabled = true;
                } else if (lineNumber == 665 && columnNumber == 60){
                    isobj62TextDisabled = true;
                } else if (lineNumber == 669 && columnNumber == 60){
                    isobj63TextDisabled = true;
                } else if (lineNumber == 588 && columnNumber == 57){
                    isobj64TagDisabled = true;
                } else if (lineNumber == 655 && columnNumber == 72){
                    isobj65TextDisabled = true;
                } else if (lineNumber == 638 && columnNumber == 72){
                    isobj66TextDisabled = true;
                } else if (lineNumber == 621 && columnNumber == 72){
                    isobj67TextDisabled = true;
                } else if (lineNumber == 595 && columnNumber == 64){
                    isobj68SourceDisabled = true;
                } else if (lineNumber == 599 && columnNumber == 64){
                    isobj69SourceDisabled = true;
                } else if (lineNumber == 553 && columnNumber == 60){
                    isobj70TextDisabled = true;
                } else if (lineNumber == 569 && columnNumber == 57){
                    isobj71VisibilityDisabled = true;
                } else if (lineNumber == 570 && columnNumber == 64){
                    isobj72TextDisabled = true;
                }
            }
            // Connect( int connectionId, object target)
            public void Connect(int connectionId, object target)
            {
                switch(connectionId)
                {
                    case 56: // Views/Panels/TorrentsPanel.xaml line 535
                        this.obj56 = new global::System.WeakReference(global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target));
                        break;
                    case 57: // Views/Panels/TorrentsPanel.xaml line 706
                        this.obj57 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 58: // Views/Panels/TorrentsPanel.xaml line 712
                        this.obj58 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                        break;
                    case 59: // Views/Panels/TorrentsPanel.xaml line 714
                        this.obj59 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 60: // Views/Panels/TorrentsPanel.xaml line 680
                        this.obj60 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                        break;
                    case 61: // Views/Panels/TorrentsPanel.xaml line 692
                        this.obj61 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                        break;
                    case 62: // Views/Panels/TorrentsPanel.xaml line 665
                        this.obj62 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 63: // Views/Panels/TorrentsPanel.xaml line 669
                        this.obj63 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 64: // Views/Panels/TorrentsPanel.xaml line 588
                        this.obj64 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 65: // Views/Panels/TorrentsPanel.xaml line 655
                        this.obj65 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 66: // Views/Panels/TorrentsPanel.xaml line 638
                        this.obj66 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 67: // Views/Panels/TorrentsPanel.xaml line 621
                        this.obj67 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 68: // Views/Panels/TorrentsPanel.xaml line 595
                        this.obj68 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                        break;
                    case 69: // Views/Panels/TorrentsPanel.xaml line 599
                        this.obj69 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                        break;
                    case 70: // Views/Panels/TorrentsPanel.xaml line 553
                        this.obj70 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 71: // Views/Panels/TorrentsPanel.xaml line 569
                        this.obj71 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                        break;
                    case 72: // Views/Panels/TorrentsPanel.xaml line 570
                        this.obj72 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                }
            }

            /// <summary>
            /// GetBindingConnector(int connectionId, object target)
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                        return null; 
            }

            // IDataTemplateComponent

            // DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {
                // WRT datatemplates only update when its a new context
                if (SetDataRoot(args.NewValue))
                {
                    Update();
                }
            }

            // int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)args.Phase, out nextPhase);
                return nextPhase;
            }

            // void ResetTemplate()
            public void ResetTemplate()
            {
                Recycle();
            }

            // void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                switch(phase)
                {
                    case 0:
                        nextPhase = -1;
                        SetDataRoot(item);
                        if (!removedDataContextHandler)
                        {
                            // Now that data context changed handler is unassigned, update visual tree handler can be released by GC.
                            // this is the shortest lifetime possible for this handler since the template gets reset, or recycled 
                            // here with new dataroot's going though the same object.
                            removedDataContextHandler = true;
                            if (((global::Microsoft.UI.Xaml.Controls.Border)obj56.Target) != null)
                            {
                                ((global::Microsoft.UI.Xaml.FrameworkElement)obj56.Target).DataContextChanged -= DataContextChangedHandler; 
                            }
                        }
                        initialized = true;
                        break;
                }
                Update_(global::WinRT.CastExtensions.As<global::LandaBex.Models.ServerTorrentItem>(item), 1 << phase);
            }

            // void Recycle()
            public void Recycle()
            {
                bindingsTracking.ReleaseAllListeners();
            }

            // void Initialize()
            public void Initialize()
            {
                if(!initialized)
                {
                    Update();
                }
            }

            // void Update()
            public void Update()
            {
                Update_(dataRoot, NOT_PHASED);
                initialized = true;
            }

            public void StopTracking()
            {
                bindingsTracking.ReleaseAllListeners();
                initialized = false;
            }

            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            // bool SetDataRoot(object newDataRoot)
            public bool SetDataRoot(object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if(newDataRoot != null)
                {
                    dataRoot = global::WinRT.CastExtensions.As<global::LandaBex.Models.ServerTorrentItem>(newDataRoot);
                    return true;
                }
                return false;
            }

            public void SetConverterLookupRoot(global::Microsoft.UI.Xaml.FrameworkElement rootElement)
            {
                converterLookupRoot = new System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement>(rootElement);
            }

            public global::Microsoft.UI.Xaml.Data.IValueConverter LookupConverter(string key)
            {
                if (localResources == null)
                {
                    global::Microsoft.UI.Xaml.FrameworkElement converterLookupRootBlock;
                    converterLookupRoot.TryGetTarget(out converterLookupRootBlock);
                    localResources = converterLookupRootBlock.Resources;
                    converterLookupRoot = null; // ref not needed anymore so dropping for GC.
                }
                return (global::Microsoft.UI.Xaml.Data.IValueConverter)(localResources.ContainsKey(key) ? localResources[key] : global::Microsoft.UI.Xaml.Application.Current.Resources[key]);
            }

            // Update_ methods for each path node used in binding steps.
            // Update_(global::LandaBex.Models.ServerTorrentItem obj, int phase)
            private void Update_(global::LandaBex.Models.ServerTorrentItem obj, int phase)
            {
                this.bindingsTracking.UpdateChildListeners_(obj);
                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_IsProcessing(obj.IsProcessing, phase);
                        Update_ProcessingText(obj.ProcessingText, phase);
                        Update_PrimaryActionText(obj.PrimaryActionText, phase);
                        Update_IsPrimaryActionEnabled(obj.IsPrimaryActionEnabled, phase);
                        Update_PrimaryActionFontSize(obj.PrimaryActionFontSize, phase);
                        Update_IsNotProcessing(obj.IsNotProcessing, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_DisplaySize(obj.DisplaySize, phase);
                        Update_SeenText(obj.SeenText, phase);
                        Update_ConfidenceText(obj.ConfidenceText, phase);
                        Update_GameScore(obj.GameScore, phase);
                        Update_PeerDisplayText(obj.PeerDisplayText, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_CoverImage(obj.CoverImage, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_DisplayName(obj.DisplayName, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_HasVariants(obj.HasVariants, phase);
                        Update_VariantBadgeText(obj.VariantBadgeText, phase);
                    }
                }
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj56TagDisabled)
                    {
                                                  if (((global::Microsoft.UI.Xaml.Controls.Border)obj56.Target) != null)
                                                  {
                                                      global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(((global::Microsoft.UI.Xaml.Controls.Border)obj56.Target), (global::System.Object)(obj), null);
                                                  }
                                                  }
                    if (!isobj60TagDisabled)
                    {
                      global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj60, (global::System.Object)(obj), null);
                  }
                  if (!isobj61TagDisabled)
                  {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj61, (global::System.Object)(obj), null);
                  }
                  if (!isobj64TagDisabled)
                  {
                      global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj64, (global::System.Object)(obj), null);
                  }
                }
            }
            // Update_IsProcessing(global::System.Boolean obj, int phase)
            private void Update_IsProcessing(global::System.Boolean obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj57VisibilityDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj57, (global::Microsoft.UI.Xaml.Visibility)(global::System.Int32)this.LookupConverter("BoolToVisibilityConverter").Convert((global::System.Object)(obj), typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                  }
                  if (!isobj58IsActiveDisabled)
                  {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ProgressRing_IsActive(this.obj58, obj);
                  }
                }
            }
            // Update_ProcessingText(global::System.String obj, int phase)
            private void Update_ProcessingText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj59TextDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj59, (global::System.String)(obj), null);
                  }
                }
            }
            // Update_PrimaryActionText(global::System.String obj, int phase)
            private void Update_PrimaryActionText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj60ContentDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ContentControl_Content(this.obj60, (global::System.Object)(obj), null);
                  }
                }
            }
            // Update_IsPrimaryActionEnabled(global::System.Boolean obj, int phase)
            private void Update_IsPrimaryActionEnabled(global::System.Boolean obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj60IsEnabledDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj60, obj);
                  }
                }
            }
            // Update_PrimaryActionFontSize(global::System.Double obj, int phase)
            private void Update_PrimaryActionFontSize(global::System.Double obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj60FontSizeDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_FontSize(this.obj60, obj);
                  }
                }
            }
            // Update_IsNotProcessing(global::System.Boolean obj, int phase)
            private void Update_IsNotProcessing(global::System.Boolean obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj61IsEnabledDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj61, obj);
                  }
                }
            }
            // Update_DisplaySize(global::System.String obj, int phase)
            private void Update_DisplaySize(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj62TextDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj62, (global::System.String)(obj), null);
                  }
                }
            }
            // Update_SeenText(global::System.String obj, int phase)
            private void Update_SeenText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj63TextDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj63, (global::System.String)(obj), null);
                  }
                }
            }
            // Update_ConfidenceText(global::System.String obj, int phase)
            private void Update_ConfidenceText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj65TextDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj65, (global::System.String)(obj), null);
                  }
                }
            }
            // Update_GameScore(global::System.Int32 obj, int phase)
            private void Update_GameScore(global::System.Int32 obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj66TextDisabled)
                    {
                  global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj66, obj.ToString(), null);
                    }
                }
            }
            // Update_PeerDisplayText(global::System.String obj, int phase)
            private void Update_PeerDisplayText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj67TextDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj67, (global::System.String)(obj), null);
                  }
                }
            }
            // Update_CoverImage(global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage obj, int phase)
            private void Update_CoverImage(global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj68SourceDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(this.obj68, (global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage)(obj), null);
                  }
                  if (!isobj69SourceDisabled)
                  {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(this.obj69, (global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage)(obj), null);
                  }
                }
            }
            // Update_DisplayName(global::System.String obj, int phase)
            private void Update_DisplayName(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj70TextDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj70, (global::System.String)(obj), null);
                  }
                }
            }
            // Update_HasVariants(global::System.Boolean obj, int phase)
            private void Update_HasVariants(global::System.Boolean obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj71VisibilityDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(this.obj71, (global::Microsoft.UI.Xaml.Visibility)(global::System.Int32)this.LookupConverter("BoolToVisibilityConverter").Convert((global::System.Object)(obj), typeof(global::Microsoft.UI.Xaml.Visibility), null, null));
                  }
                }
            }
            // Update_VariantBadgeText(global::System.String obj, int phase)
            private void Update_VariantBadgeText(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj72TextDisabled)
                    {
                    global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj72, (global::System.String)(obj), null);
                  }
                }
            }
    
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class TorrentsPanel_obj56_BindingsTracking
            {
                global::System.WeakReference<TorrentsPanel_obj56_Bindings> weakRefToBindingObj; 
    
                public TorrentsPanel_obj56_BindingsTracking(TorrentsPanel_obj56_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<TorrentsPanel_obj56_Bindings>(obj);
                }
    
                public TorrentsPanel_obj56_Bindings TryGetBindingObject()
                {
                    TorrentsPanel_obj56_Bindings bindingObject = null;
                    if(weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if(bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }
                    return bindingObject;
                }
    
                public void ReleaseAllListeners()
                {
                    UpdateChildListeners_(null);
                }
  
                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    TorrentsPanel_obj56_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        global::LandaBex.Models.ServerTorrentItem source__ = sender as global::LandaBex.Models.ServerTorrentItem;
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (source__ != null)
                            {
                                bindings.Update_IsProcessing(source__.IsProcessing, DATA_CHANGED);
                                bindings.Update_ProcessingText(source__.ProcessingText, DATA_CHANGED);
                                bindings.Update_PrimaryActionText(source__.PrimaryActionText, DATA_CHANGED);
                                bindings.Update_IsPrimaryActionEnabled(source__.IsPrimaryActionEnabled, DATA_CHANGED);
                                bindings.Update_PrimaryActionFontSize(source__.PrimaryActionFontSize, DATA_CHANGED);
                                bindings.Update_IsNotProcessing(source__.IsNotProcessing, DATA_CHANGED);
                                bindings.Update_CoverImage(source__.CoverImage, DATA_CHANGED);
                                bindings.Update_HasVariants(source__.HasVariants, DATA_CHANGED);
                                bindings.Update_VariantBadgeText(source__.VariantBadgeText, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            switch(propName)
                            {
                                case "IsProcessing":
                                    if (source__ != null)
                                    {
                                        bindings.Update_IsProcessing(source__.IsProcessing, DATA_CHANGED);
                                    }
                                    break;
                                case "ProcessingText":
                                    if (source__ != null)
                                    {
                                        bindings.Update_ProcessingText(source__.ProcessingText, DATA_CHANGED);
                                    }
                                    break;
                                case "PrimaryActionText":
                                    if (source__ != null)
                                    {
                                        bindings.Update_PrimaryActionText(source__.PrimaryActionText, DATA_CHANGED);
                                    }
                                    break;
                                case "IsPrimaryActionEnabled":
                                    if (source__ != null)
                                    {
                                        bindings.Update_IsPrimaryActionEnabled(source__.IsPrimaryActionEnabled, DATA_CHANGED);
                                    }
                                    break;
                                case "PrimaryActionFontSize":
                                    if (source__ != null)
                                    {
                                        bindings.Update_PrimaryActionFontSize(source__.PrimaryActionFontSize, DATA_CHANGED);
                                    }
                                    break;
                                case "IsNotProcessing":
                                    if (source__ != null)
                                    {
                                        bindings.Update_IsNotProcessing(source__.IsNotProcessing, DATA_CHANGED);
                                    }
                                    break;
                                case "CoverImage":
                                    if (source__ != null)
                                    {
                                        bindings.Update_CoverImage(source__.CoverImage, DATA_CHANGED);
                                    }
                                    break;
                                case "HasVariants":
                                    if (source__ != null)
                                    {
                                        bindings.Update_HasVariants(source__.HasVariants, DATA_CHANGED);
                                    }
                                    break;
                                case "VariantBadgeText":
                                    if (source__ != null)
                                    {
                                        bindings.Update_VariantBadgeText(source__.VariantBadgeText, DATA_CHANGED);
                                    }
                                    break;
                            }
                        }
                    }
                }
                
                public void UpdateChildListeners_(global::LandaBex.Models.ServerTorrentItem obj)
                {
                    TorrentsPanel_obj56_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        if(bindings.dataRoot != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)bindings.dataRoot).PropertyChanged -= PropertyChanged_;
                        }
    
                        if (obj != null)
                        {
                            bindings.dataRoot = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_;
                        }
                    }
                }
            }
       }
    
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(typeof(WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_PerformancePanel_PerformancePanel_obj27_BindingsWinRTTypeDetails))]
        private partial class TorrentsPanel_obj79_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            ITorrentsPanel_Bindings
        {
            private global::LandaBex.Models.TorrentDownload dataRoot;
            private bool initialized = false;
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);
    
            private bool removedDataContextHandler = false;
    
            // Resources
            private global::Microsoft.UI.Xaml.ResourceDictionary localResources;
            private System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot;
            // Fields for each control that has bindings.
            private System.WeakReference obj79;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj85;
            private global::Microsoft.UI.Xaml.Controls.Button obj86;
            private global::Microsoft.UI.Xaml.Documents.Run obj87;
            private global::Microsoft.UI.Xaml.Documents.Run obj88;
            private global::Microsoft.UI.Xaml.Controls.ProgressBar obj89;
            private global::Microsoft.UI.Xaml.Documents.Run obj90;
            private global::Microsoft.UI.Xaml.Documents.Run obj91;
            private global::Microsoft.UI.Xaml.Documents.Run obj92;
            private global::Microsoft.UI.Xaml.Documents.Run obj93;
            private global::Microsoft.UI.Xaml.Controls.Image obj94;

            // Static fields for each binding's enabled/disabled state
            private static bool isobj79DataContextDisabled;
            private static bool isobj85TextDisabled;
            private static bool isobj86IsEnabledDisabled;
            private static bool isobj86BackgroundDisabled;
            private static bool isobj86ContentDisabled;
            private static bool isobj86DataContextDisabled;
            private static bool isobj87TextDisabled;
            private static bool isobj88TextDisabled;
            private static bool isobj89ValueDisabled;
            private static bool isobj90TextDisabled;
            private static bool isobj91TextDisabled;
            private static bool isobj92TextDisabled;
            private static bool isobj93TextDisabled;
            private static bool isobj94SourceDisabled;

            private TorrentsPanel_obj79_BindingsTracking bindingsTracking;
      
            public TorrentsPanel_obj79_Bindings()
            {
                bindingsTracking = new TorrentsPanel_obj79_BindingsTracking(this);
            }

            /// <summary>
            /// Disable
            /// </summary>
            // Disable( int lineNumber, int columnNumber)
            public void Disable(int lineNumber, int columnNumber)
            {
                if (lineNumber == 264 && columnNumber == 29){
                    isobj79DataContextDisabled = true;
                } else if (lineNumber == 297 && columnNumber == 48){
                    isobj85TextDisabled = true;
                } else if (lineNumber == 320 && columnNumber == 41){
                    isobj86IsEnabledDisabled = true;
                } else if (lineNumber == 321 && columnNumber == 41){
                    isobj86BackgroundDisabled = true;
                } else if (lineNumber == 325 && columnNumber == 41){
                    isobj86ContentDisabled = true;
                } else if (lineNumber == 326 && columnNumber == 41){
                    isobj86DataContextDisabled = true;
                } else if (lineNumber == 410 && columnNumber == 48){
                    isobj87TextDisabled = true;
                } else if (lineNumber == 401 && columnNumber == 46){
                    isobj88TextDisabled = true;
                } else if (lineNumber == 373 && columnNumber == PageSize){
                    isobj89ValueDisabled = true;
                } else if (lineNumber == 382 && columnNumber == 46){
                    isobj90TextDisabled = true;
                } else if (lineNumber == 353 && columnNumber == 46){
                    isobj91TextDisabled = true;
                } else if (lineNumber == 345 && columnNumber == 46){
                    isobj92TextDisabled = true;
                } else if (lineNumber == 339 && columnNumber == 46){
                    isobj93TextDisabled = true;
                } else if (lineNumber == 311 && columnNumber == 48){
                    isobj94SourceDisabled = true;
                }
            }

            // Connect( int connectionId, object target)
            public void Connect(int connectionId, object target)
            {
                switch(connectionId)
                {
                    case 79: // Views/Panels/TorrentsPanel.xaml line 264
                        this.obj79 = new global::System.WeakReference(global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target));
                        break;
                    case 85: // Views/Panels/TorrentsPanel.xaml line 297
                        this.obj85 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 86: // Views/Panels/TorrentsPanel.xaml line 320
                        this.obj86 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                        break;
                    case 87: // Views/Panels/TorrentsPanel.xaml line 410
                        this.obj87 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                        break;
                    case 88: // Views/Panels/TorrentsPanel.xaml line 401
                        this.obj88 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                        break;
                    case 89: // Views/Panels/TorrentsPanel.xaml line 373
                        this.obj89 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>(target);
                        break;
                    case 90: // Views/Panels/TorrentsPanel.xaml line 382
                        this.obj90 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                        break;
                    case 91: // Views/Panels/TorrentsPanel.xaml line 353
                        this.obj91 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                        break;
                    case 92: // Views/Panels/TorrentsPanel.xaml line 345
                        this.obj92 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                        break;
                    case 93: // Views/Panels/TorrentsPanel.xaml line 339
                        this.obj93 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Documents.Run>(target);
                        break;
                    case 94: // Views/Panels/TorrentsPanel.xaml line 311
                        this.obj94 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
                        break;
                }
            }
        }
    }
}

#pragma warning restore 1591
