/*
 * Keeps a torrents page's info text and its download list in step with the page object's data.
 * When the page is loaded or its window is activated, the bindings object runs one full update: it
 * reads the page's PageInfoText and Archivos, writes them into the connected TextBlock and
 * ItemsRepeater, and subscribes to change notifications from the page and the collection. Later
 * property-change events re-run only the affected setter, tagged with the DATA_CHANGED phase bit.
 * The item-level setters push an icon glyph, an icon brush and a name into their own template
 * elements. Listener tokens and the cached collection live in a tracking object that holds the
 * bindings only weakly.
 */
namespace LandaBex.Views.Panels
{
    public partial class TorrentsPanel : global::Microsoft.UI.Xaml.Controls.Page, global::System.ComponentModel.INotifyPropertyChanged, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class TorrentsPanel_obj49_Bindings: global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics, global::Microsoft.UI.Xaml.Markup.IComponentConnector, ITorrentsPanel_Bindings
        {
            // Update methods for each path node used in binding steps.
            private void Update_IconGlyph(string obj, int phase)
            {

                // The mask here is (1 << 0) | NOT_PHASED, without DATA_CHANGED. A call with phase
                // NOT_PHASED (1 << 31) passes, but a call with DATA_CHANGED alone (1 << 30) gives
                // 0 and skips the setter.
                if((phase & ((1 << 0) | NOT_PHASED))!= 0)
                {
                    // The flag is static, so once it is set, this setter stays off for every
                    // instance of the class.
                    if(!isobj50GlyphDisabled)
                    {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_FontIcon_Glyph(obj50, obj, null);
                    }
                }
            }
            private void Update_IconColor(global::Microsoft.UI.Xaml.Media.Brush obj, int phase)
            {

                // Uses the same phase mask as Update_IconGlyph, so only phase-0 or unphased calls
                // change the icon brush.
                if((phase & ((1 << 0) | NOT_PHASED))!= 0)
                {
                    if(!isobj50ForegroundDisabled)
                    {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_IconElement_Foreground(obj50, obj, null);
                    }
                }
            }
            private void Update_Name(string obj, int phase)
            {

                // The name text follows the same phase rule as the icon setters.
                if((phase & ((1 << 0) | NOT_PHASED))!= 0)
                {
                    if(!isobj51TextDisabled)
                    {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj51, obj, null);
                    }
                }
            }

        };


        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::WinRT.WinRTExposedType(typeof(global::WinRT.LandaBexVtableClasses.LandaBex_Views_Popups_PCGameEdit_PCGameEdit_obj1_BindingsWinRTTypeDetails))]
        private class TorrentsPanel_obj1_Bindings : global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IXamlBindScopeDiagnostics, global::Microsoft.UI.Xaml.Markup.IComponentConnector, ITorrentsPanel_Bindings
        {

            /// <summary>
            /// Holds the page whose properties are read. It is assigned in SetDataRoot and again in
            /// UpdateChildListeners_, which also subscribes to its events.
            /// </summary>
            private TorrentsPanel dataRoot;
            /// <summary>
            /// Set only after a full Update and cleared by StopTracking. This makes repeated
            /// Initialize calls from Loading and Activated do the work once per tracking period.
            /// </summary>
            private bool initialized = false;

            /// <summary>
            /// Sign bit, marking a full refresh that is not part of a phased pass. Every phase mask
            /// in this class includes it.
            /// </summary>
            private const int NOT_PHASED = (1 << 31);
            /// <summary>
            /// Marks a refresh raised by a change notification and not by the initial update.
            /// </summary>
            private const int DATA_CHANGED = (1 << 30);

            private global::Microsoft.UI.Xaml.Controls.TextBlock obj12;
            private global::Microsoft.UI.Xaml.Controls.ItemsRepeater obj19;

            /// <summary>
            /// Static flags that Disable sets. When set, the matching setter is skipped for all
            /// instances from then on.
            /// </summary>
            private static bool isobj12TextDisabled;
            private static bool isobj19ItemsSourceDisabled;
            /// <summary>
            /// Created in the constructor and never replaced, so every subscription made for this
            /// bindings object goes through this one tracker.
            /// </summary>
            private TorrentsPanel_obj1_BindingsTracking bindingsTracking;
            public TorrentsPanel_obj1_Bindings()
            {
                bindingsTracking = new TorrentsPanel_obj1_BindingsTracking(this);
            }
            /// <summary>
            /// Matches a fixed position pair to one of the two setters and switches it off. A pair
            /// that matches neither leaves both setters on.
            /// </summary>
            public void Disable(int lineNumber, int columnNumber)
            {
                if(lineNumber == 624 && columnNumber == 32)
                {
                    isobj12TextDisabled = true;
                }
                else if(lineNumber == 414 && columnNumber == 24)
                {
                    isobj19ItemsSourceDisabled = true;
                }
            }
            /// <summary>
            /// Stores the element for a known connection id, projecting it to the WinRT type with
            /// As. Ids other than 12 and 19 are ignored, and their elements are never updated.
            /// </summary>
            public void Connect(int connectionId, object target)
            {
                switch (connectionId)
                {
                    case 12:
                        this.obj12 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                        break;
                    case 19:
                        this.obj19 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ItemsRepeater>(target);
                        break;
                    default:
                        break;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCode]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {

                // No nested binding connector exists in this scope, so every id gives null.
                return null;
            }
            public void ProcessBindings(object item, int itemIndex, int phase, out int nextPhase)
            {

                // -1 tells the caller that no further phased passes are needed for this scope.
                nextPhase = -1;
            }

            public void Recycle()
            {
            }

            /// <summary>
            /// Runs the first full update only when no tracking is active. A second Loading or
            /// Activated call after that does nothing until StopTracking resets the flag.
            /// </summary>
            public void Initialize()
            {
                if(!initialized)
                {
                    Update();
                }
            }

            public void Update()
            {

                // NOT_PHASED satisfies every phase mask, so all setters run and the listeners are
                // attached to dataRoot.
                this.Update_(dataRoot, NOT_PHASED);

                initialized = true;
            }

            public void StopTracking()
            {
                // Detaches the page and collection handlers. Clearing initialized afterwards lets
                // the next Initialize rebuild them.
                this.bindingsTracking.ReleaseAllListeners();
                initialized = false;
            }

            public void DisconnectUnloadedObject(int connectionId)
            {
                // This scope has no unloadable elements, so any call throws.
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }

            public bool SetDataRoot(object newDataRoot)
            {
                // Detaches from the current page before dataRoot is replaced, so no handler stays
                // subscribed to the old page.
                this.bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = global::WinRT.CastExtensions.As<global::LandaBex.Views.Panels.TorrentsPanel>(newDataRoot);
                    return true;
                }
                // A null root is refused with false, and dataRoot is left as it was.
                return false;

            }

            public void Activated(object obj, global::Microsoft.UI.Xaml.WindowActivatedEventArgs data)
            {
                Initialize();
            }
            public void Loading(global::Microsoft.UI.Xaml.FrameworkElement src, object data)
            {
                Initialize();
            }

            // Update methods for each path node used in binding steps.
            private void Update_(global::LandaBex.Views.Panels.TorrentsPanel obj, int phase)
            {
                // Re-subscribes to obj before reading it. Unsubscribing first keeps handlers from
                // being added twice when obj is the same page.
                this.bindingsTracking.UpdateChildListeners_(obj);

                // A null page writes nothing, so the controls keep their previous values.
                if(obj != null)
                {
                    if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED))!= 0)
                    {
                        Update_PageInfoText(obj.PageInfoText, phase);
                        Update_Archivos(obj.Archivos, phase);
                    }
                }
            }
            private void Update_PageInfoText(string obj, int phase)
            {

                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED))!= 0)
                {
                    if(!isobj12TextDisabled)
                    {
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj12, obj, null);
                    }
                }
            }
            private void Update_Archivos(global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem> obj, int phase)
            {
                // The collection listeners are swapped before ItemsSource is set. Because of this,
                // a replaced collection is no longer observed once the repeater points at the new
                // one.
                this.bindingsTracking.UpdateChildListeners_Archivos(obj);

                if((phase & ((1 << 0) | NOT_PHASED | DATA_CHANGED))!= 0)
                {
                    if(!isobj19ItemsSourceDisabled)
                    {
                        // Passes the collection instance itself, or null, as the repeater's
                        // ItemsSource.
                        XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ItemsRepeater_ItemsSource(obj19, obj, null);
                    }
                }
            }


            [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2509")]
            [global::System.Diagnostics.DebuggerNonUserCode]
            private class TorrentsPanel_obj1_BindingsTracking
            {
                /// <summary>
                /// A weak reference, so the handlers this tracker attaches to the page and
                /// collection do not keep the bindings object alive.
                /// </summary>
                private global::System.WeakReference<TorrentsPanel_obj1_Bindings> weakRefToBindingObj;
                

                // Fields for each property that has nested pathing, to track
                // notifications from any of the objects in the path
                private long tokenDPC_PageInfoText = 0;
                /// <summary>
                /// The collection currently subscribed to. Comparing against it lets repeated
                /// updates with the same instance skip re-subscribing.
                /// </summary>
                private global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem> cache_Archivos = null;

                public TorrentsPanel_obj1_BindingsTracking(TorrentsPanel_obj1_Bindings obj)
                {
                    weakRefToBindingObj = new global::System.WeakReference<TorrentsPanel_obj1_Bindings>(obj);
                }

                /// <summary>
                /// Gives the bindings object while it is alive. Once it has been collected, the
                /// tracker drops the reference and releases its listeners, and every later call
                /// gets null.
                /// </summary>
                public TorrentsPanel_obj1_Bindings TryGetBindingObject()
                {
                    TorrentsPanel_obj1_Bindings bindingObject = null;
                    if(weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if(bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            // By this point weakRefToBindingObj is null, so the page part of the
                            // release finds no bindings. Only the collection handlers, which need
                            // no bindings object, are detached here.
                            ReleaseAllListeners();
                        }
                    }
                    return bindingObject;
                }

                public void ReleaseAllListeners()
                {
                    // Passing null unsubscribes from the current page without subscribing to a new
                    // one.
                    UpdateChildListeners_(null);
                    UpdateChildListeners_Archivos(null);
                }

                // IPropertyChanged and DependencyPropertyChanged handlers for each data root property being tracked
                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {

                    TorrentsPanel_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    { 
                        string propName = e.PropertyName;
                        global::LandaBex.Views.Panels.TorrentsPanel sourceAsType = sender as global::LandaBex.Views.Panels.TorrentsPanel;

                        // An empty or null property name means the sender reports that everything
                        // changed, so both bound values are read again.
                        if(string.IsNullOrEmpty(propName))
                        { 
                            if(sourceAsType != null)
                            {
                                bindings.Update_PageInfoText(sourceAsType.PageInfoText, DATA_CHANGED);
                                bindings.Update_Archivos(sourceAsType.Archivos, DATA_CHANGED);
                            }
                        }
                        else
                        { 
                            // Property names other than the two bound ones are ignored.
                            switch (propName)
                            { 
                                case "PageInfoText":
                                    if(sourceAsType != null)
                                    {
                                        bindings.Update_PageInfoText(sourceAsType.PageInfoText, DATA_CHANGED);
                                    }
                                    break;
                                case "Archivos":
                                    if(sourceAsType != null)
                                    {
                                        bindings.Update_Archivos(sourceAsType.Archivos, DATA_CHANGED);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }

                /// <summary>
                /// PageInfoText is also a dependency property, so a change there comes through this
                /// callback as well as through PropertyChanged. Either path refreshes the same
                /// TextBlock.
                /// </summary>
                public void DependencyPropertyChanged_PageInfoText(global::Microsoft.UI.Xaml.DependencyObject sender, global::Microsoft.UI.Xaml.DependencyProperty prop)
                {
                    var bindings = TryGetBindingObject();
                    if (bindings != null)
                    { 
                        var sourceAsType = sender as global::LandaBex.Views.Panels.TorrentsPanel;
                        if(sourceAsType != null)
                        {
                            bindings.Update_PageInfoText(sourceAsType.PageInfoText, DATA_CHANGED);
                        }
                    }
                }

                // Event handlers and Update methods to manage tracking of data root levels (including full tree).
                public void UpdateChildListeners_(global::LandaBex.Views.Panels.TorrentsPanel obj)
                {
                    var bindings = TryGetBindingObject();
                    if(bindings != null)
                    {


                        // Remove binding object from what it was previously listening to
                        if(bindings.dataRoot != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)bindings.dataRoot).PropertyChanged -= PropertyChanged_;
                            // Uses the token stored when the callback was registered. Without it
                            // the old page's callback could not be removed.
                            bindings.dataRoot.UnregisterPropertyChangedCallback(global::LandaBex.Views.Panels.TorrentsPanel.PageInfoTextProperty, this.tokenDPC_PageInfoText);
                        }

                        // Update binding object to track current data root
                        if(obj != null)
                        {
                            
                            // Sets dataRoot here too, so an Update with a new page redirects later
                            // reads to it.
                            bindings.dataRoot  = obj;
                            
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_;
                            // Keeps the new token for the next unregister. Only one page callback
                            // is tracked at a time.
                            this.tokenDPC_PageInfoText = obj.RegisterPropertyChangedCallback(global::LandaBex.Views.Panels.TorrentsPanel.PageInfoTextProperty, DependencyPropertyChanged_PageInfoText);
                        }
                    }
                }
                // IPropertyChanged and DependencyPropertyChanged handlers for each deep property along the way.
                public void PropertyChanged_Archivos(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {

                    TorrentsPanel_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    { 
                        string propName = e.PropertyName;
                        global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem> sourceAsType = sender as global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem>;

                        // The collection's PropertyChanged events reach this handler, but no bound
                        // value depends on them, so every branch leaves the view unchanged.
                        if(string.IsNullOrEmpty(propName))
                        { 
                        }
                        else
                        { string __pcA_sw_tmp_pVar = propName;
                            switch (__pcA_sw_tmp_pVar)
                            { 
                                default:
                                    break;
                            }
                        }
                    }
                }
                /// <summary>
                /// Receives add, remove and reset events from the collection. It performs no setter
                /// call, so the bound values are not refreshed from here.
                /// </summary>
                public void CollectionChanged_Archivos(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
                { 
                    TorrentsPanel_obj1_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    { 
                        global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem> sourceAsType = sender as global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem>;

                    }
                }

                public void UpdateChildListeners_Archivos(global::System.Collections.ObjectModel.ObservableCollection<global::LandaBex.Models.CommunityDownloadItem> obj)
                {
                    // Runs only when the instance differs. For example, passing the cached
                    // collection again does nothing, while passing null detaches the cached one.
                    if(obj != cache_Archivos)
                    { 
                        if (cache_Archivos != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged)cache_Archivos).PropertyChanged -= PropertyChanged_Archivos;
                            ((global::System.Collections.Specialized.INotifyCollectionChanged)cache_Archivos).CollectionChanged -= CollectionChanged_Archivos;
                            // Cleared before the new collection is attached, so a null argument
                            // leaves no collection cached.
                            cache_Archivos = null;
                        }
                        if (obj != null)
                        {
                            cache_Archivos = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged)obj).PropertyChanged += PropertyChanged_Archivos;
                            ((global::System.Collections.Specialized.INotifyCollectionChanged)obj).CollectionChanged += CollectionChanged_Archivos;
                        }
                    }
                }



            };


        };

    }

}
