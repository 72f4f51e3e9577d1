#pragma warning disable CS0105
#pragma warning disable IDE0005
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Interop;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using WinRT;
using WinRT.Interop;
using Windows.UI.Text;
using Microsoft.UI.Xaml.Media.Imaging;
using Newtonsoft.Json;
using StreamWriter = System.IO.StreamWriter;
using File = System.IO.File;
using Path = System.IO.Path;
using Directory = System.IO.Directory;
using DataFormats = System.Windows.Forms.DataFormats;



namespace LandaBex.Views.Panels {
    /// <summary>
    /// ConfigPanel
    /// </summary>
    public sealed partial class ConfigPanel : global::Microsoft.UI.Xaml.Controls.Page, global::Microsoft.UI.Xaml.Markup.IComponentConnector {

        /// <summary>
        /// GetBindingConnector(int connectionId, object target)
        /// </summary>
        /// <returns>
        /// Microsoft.UI.Xaml.Markup.IComponentConnector
        /// </returns>

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
        {
            global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
            switch(connectionId)
            {
                case 1:
                    {
                        global::Microsoft.UI.Xaml.Controls.Page element1 = (global::Microsoft.UI.Xaml.Controls.Page)target;
                        ConfigPanel_obj1_Bindings bindings = new ConfigPanel_obj1_Bindings();
                        returnValue = bindings;
                        bindings.SetDataRoot(this);
                        this.Bindings = bindings;
                        element1.Loading += bindings.Loading;
                        global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element1, bindings);
                    }
                    break;
                case 72:
                    {
                        global::Microsoft.UI.Xaml.Controls.Grid element72 = (global::Microsoft.UI.Xaml.Controls.Grid)target;
                        ConfigPanel_obj72_Bindings bindings = new ConfigPanel_obj72_Bindings();
                        returnValue = bindings;
                        bindings.SetDataRoot(element72.DataContext);
                        element72.DataContextChanged += bindings.DataContextChangedHandler;
                        global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element72, bindings);
                        global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element72, bindings);
                    }
                    break;
                case 89:
                    {
                        global::Microsoft.UI.Xaml.Controls.Border element89 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                        ConfigPanel_obj89_Bindings bindings = new ConfigPanel_obj89_Bindings();
                        returnValue = bindings;
                        bindings.SetDataRoot(element89.DataContext);
                        element89.DataContextChanged += bindings.DataContextChangedHandler;
                        global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element89, bindings);
                        global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element89, bindings);
                    }
                    break;
                case 107:
                    {
                        global::Microsoft.UI.Xaml.Controls.Grid element107 = (global::Microsoft.UI.Xaml.Controls.Grid)target;
                        ConfigPanel_obj107_Bindings bindings = new ConfigPanel_obj107_Bindings();
                        returnValue = bindings;
                        bindings.SetDataRoot(element107.DataContext);
                        element107.DataContextChanged += bindings.DataContextChangedHandler;
                        global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element107, bindings);
                        global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element107, bindings);
                    }
                    break;
                case 173:
                    {
                        global::Microsoft.UI.Xaml.Controls.Border element173 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                        ConfigPanel_obj173_Bindings bindings = new ConfigPanel_obj173_Bindings();
                        returnValue = bindings;
                        bindings.SetDataRoot(element173.DataContext);
                        element173.DataContextChanged += bindings.DataContextChangedHandler;
                        global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element173, bindings);
                        global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element173, bindings);
                    }
                    break;
                case 177:
                    {
                        global::Microsoft.UI.Xaml.Controls.Border element177 = (global::Microsoft.UI.Xaml.Controls.Border)target;
                        ConfigPanel_obj177_Bindings bindings = new ConfigPanel_obj177_Bindings();
                        returnValue = bindings;
                        bindings.SetDataRoot(element177.DataContext);
                        element177.DataContextChanged += bindings.DataContextChangedHandler;
                        global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element177, bindings);
                        global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element177, bindings);
                    }
                    break;
                case 190:
                    {
                        global::Microsoft.UI.Xaml.Controls.Grid element190 = (global::Microsoft.UI.Xaml.Controls.Grid)target;
                        ConfigPanel_obj190_Bindings bindings = new ConfigPanel_obj190_Bindings();
                        returnValue = bindings;
                        bindings.SetDataRoot(element190.DataContext);
                        element190.DataContextChanged += bindings.DataContextChangedHandler;
                        global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element190, bindings);
                        global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element190, bindings);
                    }
                    break;
                case 198:
                    {
                        global::Microsoft.UI.Xaml.Controls.Grid element198 = (global::Microsoft.UI.Xaml.Controls.Grid)target;
                        ConfigPanel_obj198_Bindings bindings = new ConfigPanel_obj198_Bindings();
                        returnValue = bindings;
                        bindings.SetDataRoot(element198.DataContext);
                        element198.DataContextChanged += bindings.DataContextChangedHandler;
                        global::Microsoft.UI.Xaml.DataTemplate.SetExtensionInstance(element198, bindings);
                        global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.SetDataTemplateComponent(element198, bindings);
                    }
                    break;
                default:
                    break;
            }
            return returnValue;
        }

        private static readonly global::System.Uri DefaultControllerImageUri = new global::System.Uri("ms-appx:///Assets/arcade.png");

        private static readonly byte[] InutilThemeGamertagXorKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        private void bbm( int value)
        {
                this.PB_PanelThemeProgress.Value = value;
                this.TB_PanelStatus.Text = $"Enviando theme: {value}%";

        }

        private sealed class CalmezoMonitorOption
        {
            public string DeviceName { get; init; } = string.Empty;
            public string DisplayName { get; init; } = string.Empty;
        }

        private sealed class ControllerMappingRow : global::System.ComponentModel.INotifyPropertyChanged
        {
            private static readonly global::Microsoft.UI.Xaml.Media.SolidColorBrush TransparentBrush = new global::Microsoft.UI.Xaml.Media.SolidColorBrush(global::Microsoft.UI.Colors.Transparent);
            private static readonly global::Microsoft.UI.Xaml.Media.SolidColorBrush HighlightBrushValue = new global::Microsoft.UI.Xaml.Media.SolidColorBrush(global::Microsoft.UI.ColorHelper.FromArgb(70, 61, 106, 232));
            private static readonly global::Microsoft.UI.Xaml.Media.SolidColorBrush HighlightBorderBrushValue = new global::Microsoft.UI.Xaml.Media.SolidColorBrush(global::Microsoft.UI.ColorHelper.FromArgb(255, 126, 200, 255));

            private string _keyboardInputCode = string.Empty;
            private string _keyboardDisplay = "-";
            private string _controllerInputCode = string.Empty;
            private string _controllerInputDisplay = "-";
            private bool _isHighlighted;
            private bool _isCapturingKeyboard;
            private bool _isCapturingController;

            public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public string SystemId { get; set; } = "generic";
            public string ActionId { get; set; } = string.Empty;
            public string Label { get; set; } = string.Empty;

            public string KeyboardInputCode
            {
                get => _keyboardInputCode;
                set
                {
                    if (_keyboardInputCode == value) return;
                    _keyboardInputCode = value;
                    OnPropertyChanged(nameof(KeyboardInputCode));
                }
            }

            public string KeyboardDisplay
            {
                get => string.IsNullOrWhiteSpace(_keyboardDisplay) ? "-" : _keyboardDisplay;
                set
                {
                    string display = string.IsNullOrWhiteSpace(value) ? "-" : value;
                    if (_keyboardDisplay == display) return;
                    _keyboardDisplay = display;
                    OnPropertyChanged(nameof(KeyboardDisplay));
                }
            }

            public string ControllerInputCode
            {
                get => _controllerInputCode;
                set
                {
                    if (_controllerInputCode == value) return;
                    _controllerInputCode = value;
                    OnPropertyChanged(nameof(ControllerInputCode));
                }
            }

            public string ControllerInputDisplay
            {
                get => string.IsNullOrWhiteSpace(_controllerInputDisplay) ? "-" : _controllerInputDisplay;
                set
                {
                    string display = string.IsNullOrWhiteSpace(value) ? "-" : value;
                    if (_controllerInputDisplay == display) return;
                    _controllerInputDisplay = display;
                    OnPropertyChanged(nameof(ControllerInputDisplay));
                }
            }

            public bool IsHighlighted
            {
                get => _isHighlighted;
                set
                {
                    if (_isHighlighted == value) return;
                    _isHighlighted = value;
                    OnPropertyChanged(nameof(IsHighlighted));
                    OnPropertyChanged(nameof(HighlightBrush));
                    OnPropertyChanged(nameof(HighlightBorderBrush));
                }
            }

            public bool IsCapturingKeyboard
            {
                get => _isCapturingKeyboard;
                set
                {
                    if (_isCapturingKeyboard == value) return;
                    _isCapturingKeyboard = value;
                    OnPropertyChanged(nameof(IsCapturingKeyboard));
                    OnPropertyChanged(nameof(CaptureKeyboardButtonText));
                }
            }

            public bool IsCapturingController
            {
                get => _isCapturingController;
                set
                {
                    if (_isCapturingController == value) return;
                    _isCapturingController = value;
                    OnPropertyChanged(nameof(IsCapturingController));
                    OnPropertyChanged(nameof(CaptureControllerButtonText));
                }
            }

            public string CaptureKeyboardButtonText => IsCapturingKeyboard ? "Pulsa..." : "Cambiar";

            public string CaptureControllerButtonText => IsCapturingController ? "Pulsa..." : "Asignar";

            public global::Microsoft.UI.Xaml.Media.SolidColorBrush HighlightBrush => IsHighlighted ? HighlightBrushValue : TransparentBrush;

            public global::Microsoft.UI.Xaml.Media.SolidColorBrush HighlightBorderBrush => IsHighlighted ? HighlightBorderBrushValue : TransparentBrush;

            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private static class XamlBindingSetters
    {
        public static void Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton obj, global::System.Nullable<bool> value, string targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = (bool)global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(bool), targetNullValue);
            }
            obj.IsChecked = value;
        }
        public static void Set_Microsoft_UI_Xaml_Controls_Control_IsEnabled(global::Microsoft.UI.Xaml.Controls.Control obj,  bool value)
        {
            obj.IsEnabled = value;
        }
        public static void Set_Microsoft_UI_Xaml_Controls_Primitives_RangeBase_Value(global::Microsoft.UI.Xaml.Controls.Primitives.RangeBase obj,  double value)
        {
            obj.Value = value;
        }
        public static void Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(global::Microsoft.UI.Xaml.Controls.TextBlock obj, string value, string targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = targetNullValue;
            }
            obj.Text = value ?? global::System.String.Empty;
        }
        public static void Set_Microsoft_UI_Xaml_Controls_Image_Source(global::Microsoft.UI.Xaml.Controls.Image obj, global::Microsoft.UI.Xaml.Media.ImageSource value, string targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = (global::Microsoft.UI.Xaml.Media.ImageSource)global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(global::Microsoft.UI.Xaml.Media.ImageSource), targetNullValue);
            }
            obj.Source = value;
        }
        public static void Set_Microsoft_UI_Xaml_Controls_ToggleSwitch_IsOn(global::Microsoft.UI.Xaml.Controls.ToggleSwitch obj,  bool value)
        {
            obj.IsOn = value;
        }
        public static void Set_Microsoft_UI_Xaml_FrameworkElement_Tag(global::Microsoft.UI.Xaml.FrameworkElement obj, object value, string targetNullValue)
        {
            if (value == null && targetNullValue != null)
            {
                value = global::Microsoft.UI.Xaml.Markup.XamlBindingHelper.ConvertValue(typeof(object), targetNullValue);
            }
            obj.Tag = value;
        }
    };

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::WinRT.WinRTExposedTypeAttribute(typeof(global::WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_PerformancePanel_PerformancePanel_obj27_BindingsWinRTTypeDetails))]
    [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IDataTemplateExtension")]
    /// <summary>
    /// ConfigPanel_obj72_Bindings
    /// </summary>
    private class ConfigPanel_obj72_Bindings :
        global::Microsoft.UI.Xaml.IDataTemplateExtension,
        global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
        global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
        global::Microsoft.UI.Xaml.Markup.IComponentConnector,
        ConfigPanel.IConfigPanel_Bindings
    {
        public void Disable(int lineNumber, int columnNumber)
        {
            if (lineNumber == 2413 && columnNumber == 67)
            {
                isobj73IsCheckedDisabled = true;
            }
            else if (lineNumber == 2442 && columnNumber == 68)
            {
                isobj74TextDisabled = true;
            }
            else if (lineNumber == 2430 && columnNumber == 72)
            {
                isobj75TextDisabled = true;
            }
            else if (lineNumber == 2435 && columnNumber == 72)
            {
                isobj76TextDisabled = true;
            }
            else if (lineNumber == 2424 && columnNumber == 68)
            {
                isobj77SourceDisabled = true;
            }
        }


        
        private LandaBex.Models.PCGameDetected dataRoot;

        private const int NOT_PHASED         = (1 << 31);
        private const int DATA_CHANGED       = (1 << 30);

        private global::System.WeakReference obj72;
        private global::Microsoft.UI.Xaml.Controls.CheckBox obj73;
        private global::Microsoft.UI.Xaml.Controls.TextBlock obj74;
        private global::Microsoft.UI.Xaml.Controls.TextBlock obj75;
        private global::Microsoft.UI.Xaml.Controls.TextBlock obj76;
        private global::Microsoft.UI.Xaml.Controls.Image obj77;

        private static bool isobj73IsCheckedDisabled;
        private static bool isobj74TextDisabled;
        private static bool isobj75TextDisabled;
        private static bool isobj76TextDisabled;
        private static bool isobj77SourceDisabled;

        private ConfigPanel_obj72_BindingsTracking bindingsTracking;
        private bool initialized = false;
        private bool removedDataContextHandler = false;

        public ConfigPanel_obj72_Bindings()
        {
            this.bindingsTracking = new ConfigPanel_obj72_BindingsTracking(this);
        }
        
        /// <summary>
        /// Connect()
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target)
        {
            switch(connectionId)
            {
            case 72:
                this.obj72 = new global::System.WeakReference(global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target));
                break;
            case 73:
                this.obj73 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.CheckBox>(target);
                this.bindingsTracking.RegisterTwoWayListener_73(this.obj73);
                break;
            case 74:
                this.obj74 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 75:
                this.obj75 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 76:
                this.obj76 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                break;
            case 77:
                this.obj77 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Image>(target);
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
            if (this.SetDataRoot(args.NewValue))
            {
                this.Update();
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
            return nextPhase;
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
                    global::Microsoft.UI.Xaml.Controls.Grid element72 = obj72.Target as global::Microsoft.UI.Xaml.Controls.Grid;
                    if (element72 != null)
                    {
                        element72.DataContextChanged -= DataContextChangedHandler;
                    }
                }
                this.initialized = true;
                break;
            default:
                break;
            }
            Update_(global::WinRT.CastExtensions.As<global::LandaBex.Models.PCGameDetected>(item), 1 << phase);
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
                this.dataRoot = global::WinRT.CastExtensions.As<global::LandaBex.Models.PCGameDetected>(newDataRoot);
                return true;
            }
            return false;
        }
        
        private void Update_(global::LandaBex.Models.PCGameDetected obj, int phase)
        {
            if (obj != null)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
                {
                    this.Update_IsSelected(obj.IsSelected, phase);

                }
                if((phase & (NOT_PHASED | (1 << 0))) != 0)
                {
                    this.Update_TamanoReadable(obj.TamanoReadable, phase);
                    this.Update_Nombre(obj.Nombre, phase);
                    this.Update_RutaEjecutable(obj.RutaEjecutable, phase);
                    this.Update_Icono(obj.Icono, phase);
                }
            }
        }
        private void Update_IsSelected(bool obj, int phase)
        {
            if((phase & (NOT_PHASED | DATA_CHANGED | (1 << 0))) != 0)
            {
                if (!isobj73IsCheckedDisabled)
                {
                    ConfigPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ToggleButton_IsChecked(this.obj73, obj, null);
                }
            }
        }
        private void Update_TamanoReadable(string obj, int phase)
        {
            if((phase & (NOT_PHASED | (1 << 0))) != 0)
            {
                if (!isobj74TextDisabled)
                {
                    ConfigPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj74, obj, null);
                }
            }
        }
        private void Update_Nombre(string obj, int phase)
        {
            if((phase & (NOT_PHASED | (1 << 0))) != 0)
            {
                if (!isobj75TextDisabled)
                {
                    ConfigPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj75, obj, null);
                }
            }
        }
        private void Update_RutaEjecutable(string obj, int phase)
        {
            if((phase & (NOT_PHASED | (1 << 0))) != 0)
            {
                if (!isobj76TextDisabled)
                {
                    ConfigPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(this.obj76, obj, null);
                }
            }
        }
        private void Update_Icono(global::Microsoft.UI.Xaml.Media.Imaging.BitmapImage obj, int phase)
        {
            if((phase & (NOT_PHASED | (1 << 0))) != 0)
            {
                if (!isobj77SourceDisabled)
                {
                    ConfigPanel.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Image_Source(this.obj77, obj, null);
                }
            }
        }
        private void UpdateTwoWay_73_IsChecked()
        {
            if (initialized)
            {
                if (this.dataRoot != null)
                {
                    this.dataRoot.IsSelected = ((global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton)this.obj73).IsChecked.Value;
                }
            }
        }


        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private class ConfigPanel_obj72_BindingsTracking
        {
            global::System.WeakReference<ConfigPanel_obj72_Bindings> weakRefToBindingObj; 

            public ConfigPanel_obj72_BindingsTracking(ConfigPanel_obj72_Bindings obj)
            {
                weakRefToBindingObj = new global::System.WeakReference<ConfigPanel_obj72_Bindings>(obj);
            }

            public ConfigPanel_obj72_Bindings TryGetBindingObject()
            {
                ConfigPanel_obj72_Bindings bindingObject = null;
                if (weakRefToBindingObj != null)
                {
                    weakRefToBindingObj.TryGetTarget(out bindingObject);
                    if (bindingObject == null)
                    {
                        weakRefToBindingObj = null;
                        ReleaseAllListeners();
                    }
                }
                return bindingObject;
            }

            public void ReleaseAllListeners()
            {
            }

            public void RegisterTwoWayListener_73(global::Microsoft.UI.Xaml.Controls.CheckBox sourceObject)
            {
                sourceObject.RegisterPropertyChangedCallback(global::Microsoft.UI.Xaml.Controls.Primitives.ToggleButton.IsCheckedProperty,
                    (sender, prop) =>
                    {
                        ConfigPanel_obj72_Bindings bindings = TryGetBindingObject();
                        if(bindings != null)
                        {
                            bindings.UpdateTwoWay_73_IsChecked();
                        }
                    });
            }
        }
    };


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::WinRT.WinRTExposedTypeAttribute(typeof(global::WinRT.LandaBexVtableClasses.LandaBex_Views_Panels_PerformancePanel_PerformancePanel_obj27_BindingsWinRTTypeDetails))]
    [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.IDataTemplateExtension")]
    /// <summary>
    /// ConfigPanel_obj89_Bindings
    /// </summary>
    private partial class ConfigPanel_obj89_Bindings :
        global::Microsoft.UI.Xaml.IDataTemplateExtension,
        global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent,
        global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics,
        global::Microsoft.UI.Xaml.Markup.IComponentConnector,
        ConfigPanel.IConfigPanel_Bindings
    {
        public void Disable(int lineNumber, int columnNumber)
        {
            if (lineNumber == 2271 && columnNumber == 83)
            {
                isobj90IsOnDisabled = true;
            }
            else if (lineNumber == 2279 && columnNumber == 77)
            {
                isobj91TagDisabled = true;
            }
            else if (lineNumber == 2291 && columnNumber == 77)
            {
                isobj92TagDisabled = true;
            }
            else if (lineNumber == 2260 && columnNumber == 84)
            {
                isobj93TextDisabled = true;
            }
            else if (lineNumber == 2264 && columnNumber == 84)
            {
                isobj94TextDisabled = true;
            }
        }


        
        private LandaBex.Models.ManualGameFolderItem dataRoot;

        private const int NOT_PHASED         = (1 << 31);
        private const int DATA_CHANGED       = (1 << 30);

        private global::System.WeakReference obj89;
        private global::Microsoft.UI.Xaml.Controls.ToggleSwitch obj90;
        private global::Microsoft.UI.Xaml.Controls.Button obj91;
        private global::Microsoft.UI.Xaml.Controls.Button obj92;
        private global::Microsoft.UI.Xaml.Controls.TextBlock obj93;
        private global::Microsoft.UI.Xaml.Controls.TextBlock obj94;

        private static bool isobj90IsOnDisabled;
        private static bool isobj91TagDisabled;
        private static bool isobj92TagDisabled;
        private static bool isobj93TextDisabled;
        private static bool isobj94TextDisabled;

        private ConfigPanel_obj89_BindingsTracking bindingsTracking;
        private bool initialized = false;
        private bool removedDataContextHandler = false;

        public ConfigPanel_obj89_Bindings()
        {
            this.bindingsTracking = new ConfigPanel_obj89_BindingsTracking(this);
        }
    };
    }
}
#pragma warning restore CS0105
