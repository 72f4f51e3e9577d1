#pragma warning disable 1591 // Disable missing doc comment warnings

using WinRT;

namespace LandaBex.Views.Panels {
    
    
    /// <summary>
    /// TorrentsPanel
    /// </summary>
    public sealed partial class TorrentsPanel : global::Microsoft.UI.Xaml.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged, global::Microsoft.UI.Xaml.Markup.IComponentConnector {
        
        private partial class TorrentsPanel_obj21_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            ITorrentsPanel_Bindings
        {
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
                    if ((phase & ((1 << 31) | (1 << 0))) != 0)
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

                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj25TagDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj25, obj, null);
                    }
                    if (!isobj28TagDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj28, obj, null);
                    }
                }
                CompleteUpdate(phase);
            }
            private void Update_Id(global::System.Int32 obj, int phase)
            {
                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj21TagDisabled)
                    {
                        if (this.obj21.Target as global::Microsoft.UI.Xaml.Controls.Border != null)
                        {
                            TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag((this.obj21.Target as global::Microsoft.UI.Xaml.Controls.Border),obj,null);
                        }
                    }
                    if (!isobj23TagDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_Tag(this.obj23, obj, null);
                    }
                }
            }
            private void Update_Titulo(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj24TextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj24, obj, null);
                    }
                }
            }
            private void Update_BotonTexto(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj25ContentDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ContentControl_Content(this.obj25, obj, null);
                    }
                }
            }
            private void Update_BotonColor(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj25BackgroundDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(this.obj25, ((global::Microsoft.UI.Xaml.Media.Brush)(global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::Microsoft.UI.Xaml.Media.Brush), obj))), null);
                    }
                }
            }
            private void Update_BotonHabilitado(global::System.Boolean obj, int phase)
            {
                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj25IsEnabledDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj25, obj);
                    }
                }
            }
            private void Update_IsExpanded(global::System.Boolean obj, int phase)
            {
                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj26LoadDisabled)
                    {
                        this.obj26LoadDeferredValue = obj;
                        if (obj)
                        {
                            (this.obj21.Target as global::Microsoft.UI.Xaml.Controls.Border).FindName("ExpandedPanel");
                        }
                        else
                        {
                            if (this.obj26 != null)
                            {
                                global::Microsoft.UI.Xaml.Markup.XamlMarkupHelper.UnloadObject(this.obj26);
                            }
                            DisconnectUnloadedObject(26);
                        }
                    }
                }
            }
            private void Update_Descripcion(global::System.String obj, int phase)
            {
                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj27TextDisabled)
                    {
                        if (this.obj27 != null)
                        {
                            TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj27, obj, null);
                        }
                        else
                        {
                            obj27TextDeferredValue = obj;
                        }
                    }
                }
            }
            private void Update_Imagen(global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage obj, int phase)
            {
                if ((phase & ((1 << 31) | (1 << 0))) != 0)
                {
                    if (!isobj28SourceDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(this.obj28, obj, null);
                    }
                }
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedTypeAttribute(typeof(WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_VistaInicial_VistaInicial_obj10_BindingsWinRTTypeDetails))]
        private class TorrentsPanel_obj31_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            ITorrentsPanel_Bindings
        {
            private global::LandaBex.Models.TorrentDownload dataRoot;
        
            // Update/Initialize/Stop tracking phase constants
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);
            private global::Microsoft.UI.Xaml.ResourceDictionary localResources;
            private global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement> converterLookupRoot;
            private global::System.WeakReference obj31;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj37;
            private global::Microsoft.UI.Xaml.Controls.Button obj38;
            private global::Microsoft.UI.Xaml.Documents.Run obj39;
            private global::Microsoft.UI.Xaml.Documents.Run obj40;
            private global::Microsoft.UI.Xaml.Controls.ProgressBar obj41;
            private global::Microsoft.UI.Xaml.Documents.Run obj42;
            private global::Microsoft.UI.Xaml.Documents.Run obj43;
            private global::Microsoft.UI.Xaml.Documents.Run obj44;
            private global::Microsoft.UI.Xaml.Documents.Run obj45;
            private global::Microsoft.UI.Xaml.Controls.Image obj46;
        
            // Static fields for each binding's enabled/disabled state
            private static bool isobj31DataContextDisabled = false;
            private static bool isobj37TextDisabled = false;
            private static bool isobj38IsEnabledDisabled = false;
            private static bool isobj38BackgroundDisabled = false;
            private static bool isobj38ContentDisabled = false;
            private static bool isobj38DataContextDisabled = false;
            private static bool isobj39TextDisabled = false;
            private static bool isobj40TextDisabled = false;
            private static bool isobj41ValueDisabled = false;
            private static bool isobj42TextDisabled = false;
            private static bool isobj43TextDisabled = false;
            private static bool isobj44TextDisabled = false;
            private static bool isobj45TextDisabled = false;
            private static bool isobj46SourceDisabled = false;
        
            private bool initialized = false;
            private bool removedDataContextHandler = false;
        
            public TorrentsPanel_obj31_Bindings()
            {
                this.bindingsTracking = new TorrentsPanel_obj31_BindingsTracking(this);
            }
        
            public void Disable(int lineNumber, int columnNumber)
            {
                if (lineNumber == 223 && columnNumber == 29)
                {
                    isobj31DataContextDisabled = true;
                }
                else if (lineNumber == 256 && columnNumber == 48)
                {
                    isobj37TextDisabled = true;
                }
                else if (lineNumber == 278 && columnNumber == 41)
                {
                    isobj38IsEnabledDisabled = true;
                }
                else if (lineNumber == 279 && columnNumber == 41)
                {
                    isobj38BackgroundDisabled = true;
                }
                else if (lineNumber == 283 && columnNumber == 41)
                {
                    isobj38ContentDisabled = true;
                }
                else if (lineNumber == 284 && columnNumber == 41)
                {
                    isobj38DataContextDisabled = true;
                }
                else if (lineNumber == 368 && columnNumber == 48)
                {
                    isobj39TextDisabled = true;
                }
                else if (lineNumber == 359 && columnNumber == 46)
                {
                    isobj40TextDisabled = true;
                }
                else if (lineNumber == 331 && columnNumber == 41)
                {
                    isobj41ValueDisabled = true;
                }
                else if (lineNumber == 340 && columnNumber == 46)
                {
                    isobj42TextDisabled = true;
                }
                else if (lineNumber == 311 && columnNumber == 46)
                {
                    isobj43TextDisabled = true;
                }
                else if (lineNumber == 303 && columnNumber == 46)
                {
                    isobj44TextDisabled = true;
                }
                else if (lineNumber == 297 && columnNumber == 46)
                {
                    isobj45TextDisabled = true;
                }
                else if (lineNumber == 269 && columnNumber == 48)
                {
                    isobj46SourceDisabled = true;
                }
            }
        
            // IComponentConnector

            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                case 31:
                    this.obj31 = new global::System.WeakReference(target.As<global::Microsoft.UI.Xaml.Controls.Border>());
                    break;
                case 37:
                    this.obj37 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                case 38:
                    this.obj38 = target.As<global::Microsoft.UI.Xaml.Controls.Button>();
                    break;
                case 39:
                    this.obj39 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 40:
                    this.obj40 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 41:
                    this.obj41 = target.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>();
                    break;
                case 42:
                    this.obj42 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 43:
                    this.obj43 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 44:
                    this.obj44 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 45:
                    this.obj45 = target.As<global::Microsoft.UI.Xaml.Documents.Run>();
                    break;
                case 46:
                    this.obj46 = target.As<global::Microsoft.UI.Xaml.Controls.Image>();
                    break;
                default:
                    break;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                return null; // non-phased bindings don't have Connect() methods
            }

            public void DataContextChangedHandler(
                global::Microsoft.UI.Xaml.FrameworkElement sender,
                global::Microsoft.UI.Xaml.DataContextChangedEventArgs args
            ) {
                if (SetDataRoot(args.NewValue)) {
                    Update();
                }
            }
        
            // IDataTemplateComponent
        
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)(args.Phase), out nextPhase);
                return nextPhase;
            }
            public void ResetTemplate()
            {
                Recycle();
            }
            public void ProcessBindings(global::System.Object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                switch (phase)
                {
                case 0:
                    nextPhase = -1;
                    SetDataRoot(item);
                    if (!removedDataContextHandler)
                    {
                        removedDataContextHandler = true;
                        global::Microsoft.UI.Xaml.Controls.Border element31 = this.obj31.Target as global::Microsoft.UI.Xaml.Controls.Border;
                        if (element31 != null)
                        {
                            element31.DataContextChanged -= DataContextChangedHandler;
                        }
                    }

                    initialized = true;
                    break;
                default:
                    break;
                }
                Update_(item.As<global::LandaBex.Models.TorrentDownload>(), 1 << phase);
            }
            public void Recycle()
            {
                bindingsTracking.ReleaseAllListeners();
            }
        
            // ITorrentsPanel_Bindings
        
            public void Initialize()
            {
                if (!initialized)
                {
                    Update();
                }
            }
            public void Update()
            {
                Update_(this.dataRoot, NOT_PHASED);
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
            public bool SetDataRoot(global::System.Object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    dataRoot = (global::LandaBex.Models.TorrentDownload)newDataRoot;
                    return true;
                }
                return false;
            }
        
            public void SetConverterLookupRoot(global::Microsoft.UI.Xaml.FrameworkElement rootElement)
            {
                converterLookupRoot = new global::System.WeakReference<global::Microsoft.UI.Xaml.FrameworkElement>(rootElement);
            }
        
            public global::Microsoft.UI.Xaml.Data.IValueConverter LookupConverter(string key)
            {
                if (localResources == null)
                {
                    global::Microsoft.UI.Xaml.FrameworkElement root;
                    converterLookupRoot.TryGetTarget(out root);
                    localResources = root.Resources;
                    converterLookupRoot = null;
                }
                return (global::Microsoft.UI.Xaml.Data.IValueConverter)(localResources.ContainsKey(key)
                    ? localResources[key] : global::Microsoft.UI.Xaml.Application.Current.Resources[key]);
            }
        
            private void Update_(global::LandaBex.Models.TorrentDownload obj, int phase)
            {
                this.bindingsTracking.UpdateChildListeners_(obj);
                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Title(obj.Title, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_AccionEnabled(obj.AccionEnabled, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_AccionColor(obj.AccionColor, phase);
                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_AccionLabel(obj.AccionLabel, phase);
                        Update_DownloadSpeed(obj.DownloadSpeed, phase);
                        Update_EstadoDescripcion(obj.EstadoDescripcion, phase);
                        Update_Progress(obj.Progress, phase);
                        Update_TimeRemaining(obj.TimeRemaining, phase);
                        Update_Peers(obj.Peers, phase);
                        Update_Seeds(obj.Seeds, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Image(obj.Image, phase);
                    }
                }

                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj31DataContextDisabled)
                    {
                        global::Microsoft.UI.Xaml.Controls.Border element31 = this.obj31.Target as global::Microsoft.UI.Xaml.Controls.Border;
                        if (element31 != null)
                        {
                            TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_DataContext(element31, obj, null);
                        }
                    }
                    if (!isobj38DataContextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_FrameworkElement_DataContext(this.obj38, obj, null);
                    }
                }
            }
            private void Update_Title(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj37TextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj37, obj, null);
                    }
                }
            }
            private void Update_AccionEnabled(global::System.Boolean obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj38IsEnabledDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(this.obj38, obj);
                    }
                }
            }
            private void Update_AccionColor(global::Microsoft.UI.Xaml.Media.SolidColorBrush obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj38BackgroundDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Control_Background(this.obj38, obj, null);
                    }
                }
            }
            private void Update_AccionLabel(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj38ContentDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ContentControl_Content(this.obj38, obj, null);
                    }
                }
            }
            private void Update_DownloadSpeed(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj39TextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Documents_Run_Text(this.obj39, obj, null);
                    }
                }
            }
            private void Update_EstadoDescripcion(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj40TextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Documents_Run_Text(this.obj40, obj, null);
                    }
                }
            }
            private void Update_Progress(global::System.Double obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj41ValueDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_RangeBase_Value(this.obj41, obj);
                    }
                    if (!isobj42TextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Documents_Run_Text(this.obj42, (global::System.String)this.LookupConverter("PercentageConverter").Convert(obj, typeof(global::System.String), null, null), null);
                    }
                }
            }
            private void Update_TimeRemaining(global::System.String obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj43TextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Documents_Run_Text(this.obj43, obj, null);
                    }
                }
            }
            private void Update_Peers(global::System.Int32 obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj44TextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Documents_Run_Text(this.obj44, obj.ToString(), null);
                    }
                }
            }
            private void Update_Seeds(global::System.Int32 obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    if (!isobj45TextDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Documents_Run_Text(this.obj45, obj.ToString(), null);
                    }
                }
            }
            private void Update_Image(global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    if (!isobj46SourceDisabled)
                    {
                        TorrentsPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(this.obj46, obj, null);
                    }
                }
            }
        
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class TorrentsPanel_obj31_BindingsTracking
            {
                private global::System.WeakReference<TorrentsPanel_obj31_Bindings> weakRefToBindingObj;

                public TorrentsPanel_obj31_BindingsTracking(TorrentsPanel_obj31_Bindings obj)
                {
                    this.weakRefToBindingObj = new global::System.WeakReference<TorrentsPanel_obj31_Bindings>(obj);
                }

                public TorrentsPanel_obj31_Bindings TryGetBindingObject()
                {
                    TorrentsPanel_obj31_Bindings bindingObject = null;
                    if (this.weakRefToBindingObj != null)
                    {
                        this.weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if (bindingObject == null)
                        {
                            this.weakRefToBindingObj = null;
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
                    TorrentsPanel_obj31_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string prop = e.PropertyName;
                        global::LandaBex.Models.TorrentDownload dataRoot = sender as global::LandaBex.Models.TorrentDownload;
                        if (string.IsNullOrEmpty(prop))
                        {
                            if (dataRoot != null)
                            {
                                bindings.Update_AccionEnabled(dataRoot.AccionEnabled, DATA_CHANGED);
                                bindings.Update_AccionLabel(dataRoot.AccionLabel, DATA_CHANGED);
                                bindings.Update_DownloadSpeed(dataRoot.DownloadSpeed, DATA_CHANGED);
                                bindings.Update_EstadoDescripcion(dataRoot.EstadoDescripcion, DATA_CHANGED);
                                bindings.Update_Progress(dataRoot.Progress, DATA_CHANGED);
                                bindings.Update_TimeRemaining(dataRoot.TimeRemaining, DATA_CHANGED);
                                bindings.Update_Peers(dataRoot.Peers, DATA_CHANGED);
                                bindings.Update_Seeds(dataRoot.Seeds, DATA_CHANGED);
                            }
                        }
                        else
                        {
                            switch (prop)
                            {
                                case "AccionEnabled":
                                    if (dataRoot != null)
                                    {
                                        bindings.Update_AccionEnabled(dataRoot.AccionEnabled, DATA_CHANGED);
                                    }
                                    break;
                                case "AccionLabel":
                                    if (dataRoot != null)
                                    {
                                        bindings.Update_AccionLabel(dataRoot.AccionLabel, DATA_CHANGED);
                                    }
                                    break;
                                case "DownloadSpeed":
                                    if (dataRoot != null)
                                    {
                                        bindings.Update_DownloadSpeed(dataRoot.DownloadSpeed, DATA_CHANGED);
                                    }
                                    break;
                                case "EstadoDescripcion":
                                    if (dataRoot != null)
                                    {
                                        bindings.Update_EstadoDescripcion(dataRoot.EstadoDescripcion, DATA_CHANGED);
                                    }
                                    break;
                                case "Progress":
                                    if (dataRoot != null)
                                    {
                                        bindings.Update_Progress(dataRoot.Progress, DATA_CHANGED);
                                    }
                                    break;
                                case "TimeRemaining":
                                    if (dataRoot != null)
                                    {
                                        bindings.Update_TimeRemaining(dataRoot.TimeRemaining, DATA_CHANGED);
                                    }
                                    break;
                                case "Peers":
                                    if (dataRoot != null)
                                    {
                                        bindings.Update_Peers(dataRoot.Peers, DATA_CHANGED);
                                    }
                                    break;
                                case "Seeds":
                                    if (dataRoot != null)
                                    {
                                        bindings.Update_Seeds(dataRoot.Seeds, DATA_CHANGED);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }

                public void UpdateChildListeners_(global::LandaBex.Models.TorrentDownload obj)
                {
                    TorrentsPanel_obj31_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        if (bindings.dataRoot != null)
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
            private TorrentsPanel_obj31_BindingsTracking bindingsTracking;
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedTypeAttribute(typeof(WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_VistaInicial_VistaInicial_obj10_BindingsWinRTTypeDetails))]
        private partial class TorrentsPanel_obj49_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            ITorrentsPanel_Bindings
        {
            private global::LandaBex.Models.TorrentCategory dataRoot;
        
            // Update/Initialize/Stop tracking phase constants
            private const int NOT_PHASED = (1 << 31);
            private const int DATA_CHANGED = (1 << 30);
            private global::System.WeakReference obj49;
            private global::Microsoft.UI.Xaml.Controls.FontIcon obj50;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj51;
        
            // Static fields for each binding's enabled/disabled state
            private static bool isobj50GlyphDisabled = false;
            private static bool isobj50ForegroundDisabled = false;
            private static bool isobj51TextDisabled = false;
        
            private bool initialized = false;
            private bool removedDataContextHandler = false;
        
            public TorrentsPanel_obj49_Bindings()
            {
            }
        
            public void Disable(int lineNumber, int columnNumber)
            {
                if (lineNumber == 173 && columnNumber == 17)
                {
                    isobj50GlyphDisabled = true;
                }
                else if (lineNumber == 174 && columnNumber == 17)
                {
                    isobj50ForegroundDisabled = true;
                }
                else if (lineNumber == 179 && columnNumber == 17)
                {
                    isobj51TextDisabled = true;
                }
            }
        
            // IComponentConnector

            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                case 49:
                    this.obj49 = new global::System.WeakReference(target.As<global::Microsoft.UI.Xaml.Controls.StackPanel>());
                    break;
                case 50:
                    this.obj50 = target.As<global::Microsoft.UI.Xaml.Controls.FontIcon>();
                    break;
                case 51:
                    this.obj51 = target.As<global::Microsoft.UI.Xaml.Controls.TextBlock>();
                    break;
                default:
                    break;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                return null; // non-phased bindings don't have Connect() methods
            }

            public void DataContextChangedHandler(
                global::Microsoft.UI.Xaml.FrameworkElement sender,
                global::Microsoft.UI.Xaml.DataContextChangedEventArgs args
            ) {
                if (SetDataRoot(args.NewValue)) {
                    Update();
                }
            }
        
            // IDataTemplateComponent
        
            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)(args.Phase), out nextPhase);
                return nextPhase;
            }
            public void ResetTemplate()
            {
                Recycle();
            }
            public void ProcessBindings(global::System.Object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                switch (phase)
                {
                case 0:
                    nextPhase = -1;
                    SetDataRoot(item);
                    if (!removedDataContextHandler)
                    {
                        removedDataContextHandler = true;
                        global::Microsoft.UI.Xaml.Controls.StackPanel element49 = this.obj49.Target as global::Microsoft.UI.Xaml.Controls.StackPanel;
                        if (element49 != null)
                        {
                            element49.DataContextChanged -= DataContextChangedHandler;
                        }
                    }

                    initialized = true;
                    break;
                default:
                    break;
                }
                Update_(item.As<global::LandaBex.Models.TorrentCategory>(), 1 << phase);
            }
            public void Recycle()
            {
            }
        
            // ITorrentsPanel_Bindings
        
            public void Initialize()
            {
                if (!initialized)
                {
                    Update();
                }
            }
            public void Update()
            {
                Update_(this.dataRoot, NOT_PHASED);
                initialized = true;
            }

            public void StopTracking()
            {
            }
            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }
            public bool SetDataRoot(global::System.Object newDataRoot)
            {
                if (newDataRoot != null)
                {
                    dataRoot = (global::LandaBex.Models.TorrentCategory)newDataRoot;
                    return true;
                }
                return false;
            }
        
            private void Update_(global::LandaBex.Models.TorrentCategory obj, int phase)
            {
                if (obj != null)
                {
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_IconGlyph(obj.IconGlyph, phase);
                        Update_IconColor(obj.IconColor, phase);
                        Update_Name(obj.Name, phase);
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591
