#pragma warning disable 1591
namespace LandaBex.Views.Panels
{
    
    
    public sealed partial class PerformancePanel : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class PerformancePanel_obj157_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IPerformancePanel_Bindings
        {
            public bool SetDataRoot(object newDataRoot)
            {
                this.bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = global::WinRT.CastExtensions.As<global::LandaBex.Models.Performance.ProcessMetricModel>(newDataRoot);
                    return true;
                }
                return false;
            }

            // Update methods.
            // 
            // Property: "IsAffinityTarget" for x:Bind phase: 0 for setTarget: obj158, sourceType: global::LandaBex.Models.Performance.ProcessMetricModel
            // Setter type: System.Nullable`1<System.Boolean>
            private void Update_IsAffinityTarget(bool obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // CheckBox.IsChecked
                    if(!isobj158IsCheckedDisabled)
                    {
                        global::LandaBex.Views.Panels.PerformancePanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(obj158, new bool?((bool)obj), null);
                    }
                }
            }
            // Property: "CpuText" for x:Bind phase: 0 for setTarget: obj159, sourceType: global::LandaBex.Models.Performance.ProcessMetricModel
            // Setter type: global::System.String
            private void Update_CpuText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // TextBlock.Text
                    if(!isobj159TextDisabled)
                    {
                        global::LandaBex.Views.Panels.PerformancePanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj159, (string)obj, null);
                    }
                }
            }
            // Property: "MemoryText" for x:Bind phase: 0 for setTarget: obj160, sourceType: global::LandaBex.Models.Performance.ProcessMetricModel
            // Setter type: global::System.String
            private void Update_MemoryText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // TextBlock.Text
                    if(!isobj160TextDisabled)
                    {
                        global::LandaBex.Views.Panels.PerformancePanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj160, (string)obj, null);
                    }
                }
            }
            // Property: "Name" for x:Bind phase: 0 for setTarget: obj161, sourceType: global::LandaBex.Models.Performance.ProcessMetricModel
            // Setter type: global::System.String
            private void Update_Name(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    // TextBlock.Text
                    if(!isobj161TextDisabled)
                    {
                        global::LandaBex.Views.Panels.PerformancePanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj161, (string)obj, null);
                    }
                }
            }
            // Property: "Detail" for x:Bind phase: 0 for setTarget: obj162, sourceType: global::LandaBex.Models.Performance.ProcessMetricModel
            // Setter type: global::System.String
            private void Update_Detail(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    // TextBlock.Text
                    if(!isobj162TextDisabled)
                    {
                        global::LandaBex.Views.Panels.PerformancePanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj162, (string)obj, null);
                    }
                }
            }
            private void Update_(global::LandaBex.Models.Performance.ProcessMetricModel obj, int phase)
            {
                if(obj != null)
                {
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_IsAffinityTarget(obj.IsAffinityTarget, phase);
                        Update_CpuText(obj.CpuText, phase);
                        Update_MemoryText(obj.MemoryText, phase);
                    }
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Name(obj.Name, phase);
                        Update_Detail(obj.Detail, phase);
                    }
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", "3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class PerformancePanel_obj157_BindingsTracking
            {
                private global::System.WeakReference<PerformancePanel_obj157_Bindings> weakRefToBindingObj;

                public PerformancePanel_obj157_BindingsTracking(PerformancePanel_obj157_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<PerformancePanel_obj157_Bindings>(obj);
                }

                public PerformancePanel_obj157_Bindings TryGetBindingObject()
                {
                    PerformancePanel_obj157_Bindings bindingObj = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObj);
                        if (bindingObj == null)
                        {
                            weakRefToBindingObj = null;
                            this.ReleaseAllListeners();
                        }
                    }
                    return bindingObj;
                }

                public void ReleaseAllListeners()
                {
                }
            }
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", "3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.IDataTemplateExtension")]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_PerformancePanel_PerformancePanel_obj27_BindingsWinRTTypeDetails))]
        private class PerformancePanel_obj170_Bindings :
            global::Microsoft.UI.Xaml.IDataTemplateExtension,
            global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
            global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
            global::Microsoft.UI.Xaml.Markup.IComponentConnector,
            IPerformancePanel_Bindings
        {

        private global::LandaBex.Models.Performance.CoreUsageModel dataRoot = null;
        private bool initialized = false;
        private const int DATA_CHANGED = 1 << 30;
        private const int NOT_PHASED = 1 << 31;
        private bool removedDataContextHandler = false;

        private global::System.WeakReference obj170;
        private global::Microsoft.UI.Xaml.Controls.TextBlock obj171;
        private global::Microsoft.UI.Xaml.Controls.ProgressBar obj172;
        private global::Microsoft.UI.Xaml.Controls.TextBlock obj173;
        private static bool isobj171TextDisabled = false;
        private static bool isobj172ValueDisabled = false;
        private static bool isobj173TextDisabled = false;
        private PerformancePanel_obj170_BindingsTracking bindingsTracking;

            public PerformancePanel_obj170_Bindings()
            {
                this.bindingsTracking = new PerformancePanel_obj170_BindingsTracking(this);
            }

            // Disable a binding for x:DeferLoadStrategy="Lazy"
            public void Disable(int lineNumber, int columnNumber)
            {
                    if (lineNumber == 396 && columnNumber == 60)
                    {
                        isobj171TextDisabled = true;
                    }
                    else if (lineNumber == 400 && columnNumber == 62)
                    {
                        isobj172ValueDisabled = true;
                    }
                    else if (lineNumber == 403 && columnNumber == 60)
                    {
                        isobj173TextDisabled = true;
                    }
            }
            // Connect()
            // IComponentConnector.Connect
            public void Connect(int connectionId, object target)
            {
                switch(connectionId)
                {
                    case 170: 
                        this.obj170 = new global::System.WeakReference(global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target));
                        break;
                    case 171: 
                        this.obj171 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 172: 
                        this.obj172 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>(target);
                        break;
                    case 173: 
                        this.obj173 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    default: 
                        break;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", "3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                  return null;
            }
            public void DataContextChangedHandler(global::Microsoft.UI.Xaml.FrameworkElement sender, global::Microsoft.UI.Xaml.DataContextChangedEventArgs args)
            {
                if (SetDataRoot(args.NewValue))
                {
                    Update();
                }
            }

            public bool ProcessBinding(uint phase)
            {
                throw new global::System.NotSupportedException();
            }

            public int ProcessBindings(global::Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
            {
                int nextPhase = -1;
                ProcessBindings(args.Item, args.ItemIndex, (int)args.Phase, out nextPhase);
                return nextPhase; ;
            }

            public void ResetTemplate()
            {
                this.Recycle();
            }

            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {
                nextPhase = -1;
                switch(phase)
                {
                    case 0: 
                        nextPhase = -1;
                        this.SetDataRoot(item);
                        if (!removedDataContextHandler)
                        {
                        removedDataContextHandler = true;
                        if (obj170.Target != null)
                        {
                            (obj170.Target as global::Microsoft.UI.Xaml.Controls.Grid).DataContextChanged -= DataContextChangedHandler;
                        }
                        }
                        initialized = true;
                        break;
                    default: 
                        break;
                }
                this.Update_(global::WinRT.CastExtensions.As<global::LandaBex.Models.Performance.CoreUsageModel>(item), 1 << phase);
            }

            public void Recycle()
            {
                this.bindingsTracking.ReleaseAllListeners();
            }

            public void Initialize()
            {
                if (!this.initialized)
                {
                    this.Update();
                }
            }
            
            public void Update()
            {
                this.Update_(this.dataRoot, NOT_PHASED);
                this.initialized = true;
            }

            public void StopTracking()
            {
                this.bindingsTracking.ReleaseAllListeners();
                this.initialized = false;
            }

            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            public bool SetDataRoot(object newDataRoot)
            {
                this.bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = global::WinRT.CastExtensions.As<global::LandaBex.Models.Performance.CoreUsageModel>(newDataRoot);
                    return true;
                }

                return false;
            }

            // Update methods.
            // 
            // Property: "Label" for x:Bind phase: 0 for setTarget: obj171, sourceType: global::LandaBex.Models.Performance.CoreUsageModel, hasParentType: False
            // Setter type: global::System.String
            private void Update_Label(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    // TextBlock.Text
                    {
                        if(!isobj171TextDisabled)
                        {
                            global::LandaBex.Views.Panels.PerformancePanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj171, (string)obj, null);
                        }
                    }
                }
            }

            // Property: "UsagePercent" for x:Bind phase: 0 for setTarget: obj172, sourceType: global::LandaBex.Models.Performance.CoreUsageModel, hasParentType: False
            // Setter type: global::System.Double
            private void Update_UsagePercent(double obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // ProgressBar.Value
                    {
                        if(!isobj172ValueDisabled)
                        {
                            global::LandaBex.Views.Panels.PerformancePanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_RangeBase_Value(obj172, global::System.Convert.ToDouble(obj));
                        }
                    }
                }
            }

            // Property: "UsageText" for x:Bind phase: 0 for setTarget: obj173, sourceType: global::LandaBex.Models.Performance.CoreUsageModel, hasParentType: False
            // Setter type: global::System.String
            private void Update_UsageText(string obj, int phase)
            {
                if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    // TextBlock.Text
                    {
                        if(!isobj173TextDisabled)
                        {
                            global::LandaBex.Views.Panels.PerformancePanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj173, (string)obj, null);
                        }
                    }
                }
            }
            private void Update_(global::LandaBex.Models.Performance.CoreUsageModel obj, int phase)
            {
                if(obj != null)
                {
                    if ((phase & (NOT_PHASED | (1 << 0))) != 0)
                    {
                        Update_Label((global::System.String)obj.Label, phase);

                    }
                    if ((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                    {
                        Update_UsagePercent((global::System.Double) obj.UsagePercent, phase);
                        Update_UsageText((global::System.String)obj.UsageText, phase);
                    }
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler", "3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class PerformancePanel_obj170_BindingsTracking
            {
                private global::System.WeakReference<PerformancePanel_obj170_Bindings> weakRefToBindingObj; 

                public PerformancePanel_obj170_BindingsTracking(PerformancePanel_obj170_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<PerformancePanel_obj170_Bindings>(obj);
                }

                public PerformancePanel_obj170_Bindings TryGetBindingObject()
                {
                    PerformancePanel_obj170_Bindings bindingObj = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObj);
                        if (bindingObj == null)
                        {
                            weakRefToBindingObj = null;
                            this.ReleaseAllListeners();
                        }
                    }
                    return bindingObj;
                }

                public void ReleaseAllListeners()
                {
                }
                
            }
        }
    }
}

namespace LandaBex.Views.Panels
{
    partial class PerformancePanel
    {
        private async void BTN_AddGame_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var picker = new global::Windows.Storage.Pickers.FileOpenPicker
            {
                SuggestedStartLocation = global::Windows.Storage.Pickers.PickerLocationId.Desktop
            };
            picker.FileTypeFilter.Add(".exe");
            var hwnd = global::WinRT.Interop.WindowNative.GetWindowHandle(MainWindow.Instance);
            global::WinRT.Interop.InitializeWithWindow.Initialize(picker, hwnd);
            global::Windows.Storage.StorageFile file = await picker.PickSingleFileAsync();
            if (file == null)
            {
                return;
            }

            _gameProfiles.Add(new global::LandaBex.Models.Performance.GameOptimizationProfile
            {
                Name = global::System.IO.Path.GetFileNameWithoutExtension(file.Path),
                Path = file.Path,
                AutoApply = this.TS_GameAutoApply.IsOn,
                Mode = (this.CB_GameMode.SelectedItem as global::Microsoft.UI.Xaml.Controls.ComboBoxItem)?.Content?.ToString() ?? "Equilibrado",
                HighPriority = this.TS_GameHighPriority.IsOn,
                PreferDedicatedGpu = this.TS_GameGpu.IsOn,
                SuspendBackgroundHints = this.TS_GameBackground.IsOn,
                DisableFullscreenOptimizations = this.TS_GameFullscreenOptimizations.IsOn,
                HighDpiApplicationScaling = this.TS_GameHighDpi.IsOn,
                DisableEnhancedPointerPrecision = this.TS_GamePointerPrecision.IsOn,
                UseHighPerformancePowerPlan = this.TS_GamePowerPlan.IsOn,
                EnableWindowsGameMode = this.TS_GameMode.IsOn
            });
            this.LV_GameProfiles.SelectedIndex = _gameProfiles.Count - 1;
            SaveGameProfilesAndReloadMonitor();
            this.TB_GameStatus.Text = "Juego anadido al panel de optimizacion.";
        }

        private async void BTN_ApplyGameBoost_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var profile = this.LV_GameProfiles.SelectedItem as global::LandaBex.Models.Performance.GameOptimizationProfile;
            if (profile == null)
            {
                this.TB_GameStatus.Text = "Selecciona primero un juego.";
                return;
            }

            profile.Mode = (this.CB_GameMode.SelectedItem as global::Microsoft.UI.Xaml.Controls.ComboBoxItem)?.Content?.ToString() ?? "Equilibrado";
            profile.AutoApply = this.TS_GameAutoApply.IsOn;
            profile.HighPriority = this.TS_GameHighPriority.IsOn;
            profile.PreferDedicatedGpu = this.TS_GameGpu.IsOn;
            profile.SuspendBackgroundHints = this.TS_GameBackground.IsOn;
            profile.DisableFullscreenOptimizations = this.TS_GameFullscreenOptimizations.IsOn;
            profile.HighDpiApplicationScaling = this.TS_GameHighDpi.IsOn;
            profile.DisableEnhancedPointerPrecision = this.TS_GamePointerPrecision.IsOn;
            profile.UseHighPerformancePowerPlan = this.TS_GamePowerPlan.IsOn;
            profile.EnableWindowsGameMode = this.TS_GameMode.IsOn;
            try
            {
                SaveGameProfilesAndReloadMonitor();
                await global::System.Threading.Tasks.Task.Run(() =>
                {
                    using var service = new global::LandaBex.Services.Performance.GameOptimizationService();
                    service.ApplyProfileNow(profile);
                });
                this.TB_GameStatus.Text = $"Perfil {profile.Mode} guardado y aplicado. El monitor global lo reaplicara al detectar el juego.";
            }
            catch (global::System.Exception ex)
            {
                this.TB_GameStatus.Text = $"No se pudo aplicar el perfil: {ex.Message}";
            }
        }

        private async void BTN_KillMemoryProcess_Click(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            if ((sender as global::Microsoft.UI.Xaml.FrameworkElement)?.DataContext is not global::LandaBex.Models.Performance.ProcessMetricModel process)
            {
                return;
            }

            try
            {
                this.TB_MemoryProcessStatus.Text = $"Finalizando {process.Name} ({process.Detail})...";
                await global::System.Threading.Tasks.Task.Run(() => _monitor.TerminateProcess(process.ProcessId));
                this.TB_MemoryProcessStatus.Text = $"{process.Name} finalizado.";
                await RefreshSnapshotAsync(true);
            }
            catch (global::System.Exception ex)
            {
                this.TB_MemoryProcessStatus.Text = $"No se pudo finalizar {process.Name}: {ex.Message}";
            }
        }
    }
}
