#pragma warning disable 1591

namespace LandaBex.Views.Panels
{
    public sealed partial class TorrentsPanel : 
        global::Microsoft.UI.Xaml.Controls.Page, 
        global::System.ComponentModel.INotifyPropertyChanged,
        global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private static partial class XamlBindingSetters
        {
            /// <summary>
            /// Set_Microsoft_UI_Xaml_Controls_Image_Source
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_Controls_Image_Source(global::Microsoft.UI.Xaml.Controls.Image obj, global::Microsoft.UI.Xaml.Media.ImageSource value, string targetNullValue)
            {
                if (value == null && targetNullValue != null)
                    value = (global::Microsoft.UI.Xaml.Media.ImageSource) global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::Microsoft.UI.Xaml.Media.ImageSource), targetNullValue);

                obj.Source = value;
            }
            /// <summary>
            /// Set_Microsoft_UI_Xaml_UIElement_Visibility
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_UIElement_Visibility(global::Microsoft.UI.Xaml.UIElement obj, global::Microsoft.UI.Xaml.Visibility value)
            {
                obj.Visibility = value;
            }
            /// <summary>
            /// Set_Microsoft_UI_Xaml_Controls_ProgressRing_IsActive
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_Controls_ProgressRing_IsActive(global::Microsoft.UI.Xaml.Controls.ProgressRing obj, bool value)
            {
                obj.IsActive = value;
            }
            /// <summary>
            /// Set_Microsoft_UI_Xaml_Controls_Control_FontSize
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_Controls_Control_FontSize(global::Microsoft.UI.Xaml.Controls.Control obj, double value)
            {
                obj.FontSize = value;
            }
            /// <summary>
            /// Set_Microsoft_UI_Xaml_FrameworkElement_DataContext
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_FrameworkElement_DataContext(global::Microsoft.UI.Xaml.FrameworkElement obj, object value, string targetNullValue)
            {
                if (value == null && targetNullValue != null)
                    value =  (object) global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(object), targetNullValue);

                obj.DataContext = value;
            }
            /// <summary>
            /// Set_Microsoft_UI_Xaml_Documents_Run_Text
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_Documents_Run_Text(global::Microsoft.UI.Xaml.Documents.Run obj, string value, string targetNullValue)
            {
                if (value == null && targetNullValue != null)
                    value = targetNullValue;

                obj.Text = value ?? global::System.String.Empty;
            }
            /// <summary>
            /// Set_Microsoft_UI_Xaml_Controls_Primitives_RangeBase_Value
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_Controls_Primitives_RangeBase_Value(global::Microsoft.UI.Xaml.Controls.Primitives.RangeBase obj, double value)
            {
                obj.Value = value;
            }
            /// <summary>
            /// Set_Microsoft_UI_Xaml_Controls_FontIcon_Glyph
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_Controls_FontIcon_Glyph(global::Microsoft.UI.Xaml.Controls.FontIcon obj, string value, string targetNullValue)
            {
                if (value == null && targetNullValue != null)
                    value = targetNullValue;

                obj.Glyph = value ?? global::System.String.Empty;
            }
            /// <summary>
            /// Set_Microsoft_UI_Xaml_Controls_IconElement_Foreground
            /// </summary>
            public static void Set_Microsoft_UI_Xaml_Controls_IconElement_Foreground(global::Microsoft.UI.Xaml.Controls.IconElement obj, global::Microsoft.UI.Xaml.Media.Brush value, string targetNullValue)
            {
                if (value == null && targetNullValue != null)
                    value = (global::Microsoft.UI.Xaml.Media.Brush) global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::Microsoft.UI.Xaml.Media.Brush), targetNullValue);

                obj.Foreground = value;
            }
        };

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_PerformancePanel_PerformancePanel_obj27_BindingsWinRTTypeDetails))]
        private class TorrentsPanel_obj23_Bindings : global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics, global::Microsoft.UI.Xaml.Markup.IComponentConnector, global::LandaBex.Views.Panels.TorrentsPanel.ITorrentsPanel_Bindings
        {
            private global::LandaBex.Models.CommunityDownloadItem dataRoot;

            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);

            private global::System.WeakReference obj23;
            private global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem obj25;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj26;
            private global::Microsoft.UI.Xaml.Controls.Button obj27;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj28;
            private bool obj28LoadDeferredValue = false;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj29;
            private string obj29TextDeferredValue = null;
            private global::Microsoft.UI.Xaml.Controls.Image obj30;

            private static bool isobj23TagDisabled;
            private static bool isobj25TagDisabled;
            private static bool isobj26TextDisabled;
            private static bool isobj27ContentDisabled;
            private static bool isobj27BackgroundDisabled;
            private static bool isobj27TagDisabled;
            private static bool isobj27IsEnabledDisabled;
            private static bool isobj28LoadDisabled;
            private static bool isobj29TextDisabled;
            private static bool isobj30SourceDisabled;
            private static bool isobj30TagDisabled;

            private bool initialized = false;
            private bool removedDataContextHandler = false;
            private global::System.Collections.Generic.Queue<int> UnloadedElementsToUpdate = new global::System.Collections.Generic.Queue<int>();

            /// <summary>
            /// TorrentsPanel_obj23_Bindings
            /// </summary>
            public TorrentsPanel_obj23_Bindings()
            {
            }

            public void Disable(int lineNumber, int columnNumber)
            {
                if (lineNumber == 1072 && columnNumber == 37) { isobj23TagDisabled = true; }
                else if (lineNumber == 1085 && columnNumber == 49) { isobj25TagDisabled = true; }
                else if (lineNumber == 1110 && columnNumber == 52) { isobj26TextDisabled = true; }
                else if (lineNumber == 1116 && columnNumber == 49) { isobj27ContentDisabled = true; }
                else if (lineNumber == 1121 && columnNumber == 49) { isobj27BackgroundDisabled = true; }
                else if (lineNumber == 1123 && columnNumber == 49) { isobj27TagDisabled = true; }
                else if (lineNumber == 1125 && columnNumber == 49) { isobj27IsEnabledDisabled = true; }
                else if (lineNumber == 1129 && columnNumber == 41) { isobj28LoadDisabled = true; }
                else if (lineNumber == 1132 && columnNumber == 56) { isobj29TextDisabled = true; }
                else if (lineNumber == 1102 && columnNumber == 52) { isobj30SourceDisabled = true; }
                else if (lineNumber == 1105 && columnNumber == 52) { isobj30TagDisabled = true; }
            }
            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                    case 23:
                        this.obj23 = new global::System.WeakReference((global::Microsoft.UI.Xaml.Controls.Border)target);
                        break;
                    case 25:
                        this.obj25 = (global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem)target;
                        break;
                    case 26:
                        this.obj26 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        break;
                    case 27:
                        this.obj27 = (global::Microsoft.UI.Xaml.Controls.Button)target;
                        break;
                    case 28:
                        this.obj28 = (global::Microsoft.UI.Xaml.Controls.StackPanel)target;
                        break;
                    case 29:
                        this.obj29 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        if (!isobj29TextDisabled)
                        {
                            if (this.obj29 != null) { global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj29, this.obj29TextDeferredValue, null); }
                        }
                        break;
                    case 30:
                        this.obj30 = (global::Microsoft.UI.Xaml.Controls.Image)target;
                        break;
                    default:
                        break;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                return null;
            }

            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {
                if (SetDataRoot(args.NewValue)) { Update(); }
            }

            /// <summary>
            /// ProcessBindings
            /// </summary>
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)args.Phase, out nextPhase);
                return nextPhase;
            }

            public void ResetTemplate()
            {
                Recycle();
            }

            /// <summary>
            /// ProcessBindings
            /// </summary>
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
                        removedDataContextHandler = true;
                        global::Microsoft.UI.Xaml.Controls.Border element23 = this.obj23.Target as global::Microsoft.UI.Xaml.Controls.Border;
                        if (element23 != null)
                        {
                            element23.DataContextChanged -= DataContextChangedHandler;
                        }
                    }
                    this.initialized = true;
                    break;
                }
                Update_((global::LandaBex.Models.CommunityDownloadItem) item, 1 << phase);
            }

            /// <summary>
            /// Recycle - this can be called from derived classes
            /// </summary>
            public void Recycle()
            {
            }

            /// <summary>
            /// Initialize
            /// </summary>
            public void Initialize()
            {
                if (!initialized)
                {
                    Update();
                }
            }

            /// <summary>
            /// Update
            /// </summary>
            public void Update()
            {
                Update_(this.dataRoot, NOT_PHASED);
                this.initialized = true;
            }

            public void StopTracking()
            {
            }
            public void DisconnectUnloadedObject(int connectionId)
            {
                switch (connectionId)
                {
                    case 28:
                        if (this.obj28 != null)
                        {
                            this.obj28 = null;
                        }
                        DisconnectUnloadedObject(29);
                        break;
                    case 29:
                        if (this.obj29 != null)
                        {
                            this.obj29TextDeferredValue = this.obj29.Text;
                            this.obj29 = null;
                        }
                        break;
                    default:
                        throw new global::System.ArgumentException("Invalid connectionId.");
                }
            }
            private void UpdateUnloadedElement(int connectionId)
            {
                switch(connectionId)
                {
                    case 28:
                        if (!isobj28LoadDisabled)
                        {
                            if (this.obj28LoadDeferredValue) { (this.obj23.Target as global::Microsoft.UI.Xaml.Controls.Border).FindName("ExpandedPanel"); }
                            else
                            {
                                if (this.obj28 != null)
                                {
                                    global::Microsoft.UI.Xaml.Markup.XamlMarkupHelper.UnloadObject(this.obj28);
                                }
                                DisconnectUnloadedObject(28);
                            }
                        }
                        break;
                    default:
                        throw new global::System.ArgumentException("Invalid connectionId.");
                }
            }

            public bool SetDataRoot(object newDataRoot)
            {
                if (newDataRoot != null)
                {
                    this.dataRoot = (global::LandaBex.Models.CommunityDownloadItem)newDataRoot;
                    return true;
                }

                return false;
            }

            private void CompleteUpdate(int phase)
            {
                while (UnloadedElementsToUpdate.Count > 0)
                {
                    UpdateUnloadedElement(UnloadedElementsToUpdate.Dequeue());
                }
            }
            private void Update_(global::LandaBex.Models.CommunityDownloadItem obj, int phase)
            {

                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Id(obj.Id, phase);
                        Update_Titulo(obj.Titulo, phase);
                        Update_BotonTexto(obj.BotonTexto, phase);
                        Update_BotonColor(obj.BotonColor, phase);
                        Update_BotonHabilitado(obj.BotonHabilitado, phase);
                        Update_IsExpanded(obj.IsExpanded, phase);
                        Update_Descripcion(obj.Descripcion, phase);
                        Update_Imagen(obj.Imagen, phase);
                    }
                }
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj27TagDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj27, obj, null);
                    }
                    if (!isobj30TagDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj30, obj, null);
                    }
                }
                CompleteUpdate(phase);
            }
            private void Update_Id(int obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj23TagDisabled)
                    {
                        if (this.obj23.Target as global::Microsoft.UI.Xaml.Controls.Border != null)
                        {
                            global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj23.Target as global::Microsoft.UI.Xaml.Controls.Border, obj, null);
                        }
                    }
                    if (!isobj25TagDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj25, obj, null);
                    }
                }
            }
            private void Update_Titulo(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj26TextDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj26, obj, null);
                    }
                }
            }
            private void Update_BotonTexto(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj27ContentDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ContentControl_Content(this.obj27, obj, null);
                    }
                }
            }
            private void Update_BotonColor(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj27BackgroundDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(this.obj27, (global::Microsoft.UI.Xaml.Media.Brush) global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::Microsoft.UI.Xaml.Media.Brush), obj), null);
                    }
                }
            }
            private void Update_BotonHabilitado(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj27IsEnabledDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj27, obj);
                    }
                }
            }
            private void Update_IsExpanded(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj28LoadDisabled)
                    {
                        obj28LoadDeferredValue = obj;
                        if (obj) { (this.obj23.Target as global::Microsoft.UI.Xaml.Controls.Border).FindName("ExpandedPanel"); }
                        else
                        {
                            if (this.obj28 != null)
                            {
                                global::Microsoft.UI.Xaml.Markup.XamlMarkupHelper.UnloadObject(this.obj28);
                            }
                            DisconnectUnloadedObject(28);
                        }
                    }
                }
            }
            private void Update_Descripcion(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj29TextDisabled)
                    {
                        if (this.obj29 != null)
                        {
                            global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj29, obj, null);
                        }
                        else
                        {
                            this.obj29TextDeferredValue = (string) obj;
                        }
                    }
                }
            }
            private void Update_Imagen(global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj30SourceDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(obj30, obj, null);
                    }
                }
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_PerformancePanel_PerformancePanel_obj27_BindingsWinRTTypeDetails))]
        private class TorrentsPanel_obj37_Bindings : global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics, global::Microsoft.UI.Xaml.Markup.IComponentConnector, global::LandaBex.Views.Panels.TorrentsPanel.ITorrentsPanel_Bindings
        {
            private global::LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto dataRoot;

            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);

            private global::System.WeakReference obj37;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj38;
            private global::Microsoft.UI.Xaml.Controls.Button obj39;
            private global::Microsoft.UI.Xaml.Controls.Button obj40;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj41;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj42;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj43;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj44;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj45;
            private global::Microsoft.UI.Xaml.Controls.Image obj46;

            private static bool isobj38TextDisabled;
            private static bool isobj39TagDisabled;
            private static bool isobj39IsEnabledDisabled;
            private static bool isobj40TagDisabled;
            private static bool isobj41TextDisabled;
            private static bool isobj42TextDisabled;
            private static bool isobj43TextDisabled;
            private static bool isobj44TextDisabled;
            private static bool isobj45TextDisabled;
            private static bool isobj46SourceDisabled;

            private bool initialized = false;
            private bool removedDataContextHandler = false;

            /// <summary>
            /// TorrentsPanel_obj37_Bindings
            /// </summary>
            public TorrentsPanel_obj37_Bindings()
            {
            }

            public void Disable(int lineNumber, int columnNumber)
            {
                if (lineNumber == 932 && columnNumber == 56) { isobj38TextDisabled = true; }
                else if (lineNumber == 958 && columnNumber == 57) { isobj39TagDisabled = true; }
                else if (lineNumber == 960 && columnNumber == 57) { isobj39IsEnabledDisabled = true; }
                else if (lineNumber == 968 && columnNumber == 57) { isobj40TagDisabled = true; }
                else if (lineNumber == 940 && columnNumber == 60) { isobj41TextDisabled = true; }
                else if (lineNumber == 943 && columnNumber == 60) { isobj42TextDisabled = true; }
                else if (lineNumber == 915 && columnNumber == 64) { isobj43TextDisabled = true; }
                else if (lineNumber == 922 && columnNumber == 64) { isobj44TextDisabled = true; }
                else if (lineNumber == 926 && columnNumber == 64) { isobj45TextDisabled = true; }
                else if (lineNumber == 901 && columnNumber == 56) { isobj46SourceDisabled = true; }
            }
            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                    case 37:
                        this.obj37 = new global::System.WeakReference((global::Microsoft.UI.Xaml.Controls.Border)target);
                        break;
                    case 38:
                        this.obj38 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        break;
                    case 39:
                        this.obj39 = (global::Microsoft.UI.Xaml.Controls.Button)target;
                        break;
                    case 40:
                        this.obj40 = (global::Microsoft.UI.Xaml.Controls.Button)target;
                        break;
                    case 41:
                        this.obj41 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        break;
                    case 42:
                        this.obj42 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        break;
                    case 43:
                        this.obj43 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        break;
                    case 44:
                        this.obj44 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        break;
                    case 45:
                        this.obj45 = (global::Microsoft.UI.Xaml.Controls.TextBlock)target;
                        break;
                    case 46:
                        this.obj46 = (global::Microsoft.UI.Xaml.Controls.Image)target;
                        break;
                    default:
                        break;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                return null;
            }

            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {
                if (SetDataRoot(args.NewValue)) { Update(); }
            }

            /// <summary>
            /// ProcessBindings
            /// </summary>
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)args.Phase, out nextPhase);
                return nextPhase;
            }

            public void ResetTemplate()
            {
                Recycle();
            }

            /// <summary>
            /// ProcessBindings
            /// </summary>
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
                        removedDataContextHandler = true;
                        global::Microsoft.UI.Xaml.Controls.Border element37 = this.obj37.Target as global::Microsoft.UI.Xaml.Controls.Border;
                        if (element37 != null)
                        {
                            element37.DataContextChanged -= DataContextChangedHandler;
                        }
                    }
                    this.initialized = true;
                    break;
                }
                Update_((global::LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto) item, 1 << phase);
            }

            /// <summary>
            /// Recycle - this can be called from derived classes
            /// </summary>
            public void Recycle()
            {
            }

            /// <summary>
            /// Initialize
            /// </summary>
            public void Initialize()
            {
                if (!initialized)
                {
                    Update();
                }
            }

            /// <summary>
            /// Update
            /// </summary>
            public void Update()
            {
                Update_(this.dataRoot, NOT_PHASED);
                this.initialized = true;
            }

            public void StopTracking()
            {
            }
            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            public bool SetDataRoot(object newDataRoot)
            {
                if (newDataRoot != null)
                {
                    this.dataRoot = (global::LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto)newDataRoot;
                    return true;
                }

                return false;
            }

            private void Update_(global::LandaBex.Models.ExternalCatalog.ExternalGameSearchResultDto obj, int phase)
            {

                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_Description(obj.Description, phase);
                        Update_CanDownload(obj.CanDownload, phase);
                        Update_MediaType(obj.MediaType, phase);
                        Update_SafeCandidateText(obj.SafeCandidateText, phase);
                        Update_Title(obj.Title, phase);
                        Update_Collection(obj.Collection, phase);
                        Update_Year(obj.Year, phase);
                        Update_ThumbnailUrl(obj.ThumbnailUrl, phase);
                    }
                }
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj39TagDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj39, obj, null);
                    }
                    if (!isobj40TagDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(obj40, obj, null);
                    }
                }
            }
            private void Update_Description(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj38TextDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj38, obj, null);
                    }
                }
            }
            private void Update_CanDownload(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj39IsEnabledDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj39, obj);
                    }
                }
            }
            private void Update_MediaType(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj41TextDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj41, obj, null);
                    }
                }
            }
            private void Update_SafeCandidateText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj42TextDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj42, obj, null);
                    }
                }
            }
            private void Update_Title(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj43TextDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj43, obj, null);
                    }
                }
            }
            private void Update_Collection(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj44TextDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj44, obj, null);
                    }
                }
            }
            private void Update_Year(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj45TextDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj45, obj, null);
                    }
                }
            }
            private void Update_ThumbnailUrl(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj46SourceDisabled)
                    {
                        global::LandaBex.Views.Panels.TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(this.obj46, (global::Microsoft.UI.Xaml.Media.ImageSource) global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::Microsoft.UI.Xaml.Media.ImageSource), obj), null);
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591
