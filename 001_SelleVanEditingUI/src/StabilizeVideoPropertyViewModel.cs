/*
 * Exposes the three parameters of a stabilization effect as bindable values for an editing panel:
 * a compensation amount at property index 0, a zoom amount at index 1 and an auto-zoom flag at
 * index 2. Each setter wraps its change in an undo history transaction. It opens the transaction
 * with History.Start and NotifyStartPropertyChange and closes it with History.Commit. While a
 * value editor or slider thumb is being dragged, the drag-start handler opens one transaction and
 * sets isPartOfAction, so the numeric setters skip their own transactions until the drag-complete
 * handler commits and clears the flag. Changes on the underlying effect properties are relayed
 * under this view model's property names, and the load and unload hooks attach and detach the UI
 * handlers.
 */
using System.ComponentModel;
using System.Windows;
using SelleVan.Editing;
using SelleVan.Common;
using SelleVan.Utilities.UndoRedo;
using System.Windows.Controls.Primitives;
using SelleVan.Utilities;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Relies on the fixed order of effectItem.EffectProperty.Properties. Every accessor casts by
    /// position, so an InvalidCastException is thrown if index 0 or 1 is not an FXPropertyDouble or
    /// index 2 is not an FXPropertyBool.
    /// </summary>
    public sealed class StabilizeVideoPropertyViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// The effect being edited; every getter reads through it on each call rather than caching
        /// values, so the panel always shows the effect's current state.
        /// </summary>
        private EffectItemViewModel effectItem;

        public StabilizeVideoPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)
        {
            this.effectItem = effectItem;
            // Subscribing at construction lets bindings follow changes to the effect properties
            // even before the UI is loaded; OnDataTypeUILoaded later removes and re-adds these
            // same handlers.
            effectItem.EffectProperty.Properties[0].PropertyChanged += new PropertyChangedEventHandler(Compensation_PropertyChanged);
            effectItem.EffectProperty.Properties[1].PropertyChanged += new PropertyChangedEventHandler(Zoom_PropertyChanged);
            effectItem.EffectProperty.Properties[2].PropertyChanged += new PropertyChangedEventHandler(AutoZoom_PropertyChanged);
        }

        public string CompensationName
        {
            get
            {
                // Appends a colon so the name can serve directly as a label, e.g. a property named
                // Strength would show as "Strength:".
                return ((FXPropertyDouble)effectItem.EffectProperty.Properties[0]).Name + ":";
            }
        }

        /// <summary>
        /// Min and Max are read from the effect property on every get and give the range for the
        /// panel's editors; nothing in this class clamps a value written through CompensationValue.
        /// </summary>
        public double CompensationValueMin
        {
            get { return ((FXPropertyDouble)effectItem.EffectProperty.Properties[0]).Min; }
        }

        public double CompensationValueMax
        {
            get { return ((FXPropertyDouble)effectItem.EffectProperty.Properties[0]).Max; }
        }

        public double CompensationValue
        {
            get
            {
                return ((FXPropertyDouble)effectItem.EffectProperty.Properties[0]).Value;
            }
            set
            {
                // Equal values return early, so a binding that writes back the current value
                // records no history entry; the comparison is exact double equality.
                if (CompensationValue != value)
                {
                    // During a drag the transaction is already open, so the per-value Start and
                    // Commit are skipped. For example, a slider drag that passes through 50 values
                    // yields one undo step instead of 50.
                    if (!isPartOfAction)
                    {
                        // Start runs before the value is written and Commit after it, so the
                        // transaction brackets the write; GetEffectPropertiesChangedAction is
                        // called while the old value is still in place.
                        this.History.Start("CompensationValue", this.GetEffectPropertiesChangedAction(), true);
                        this.NotifyStartPropertyChange();
                    }

                    ((FXPropertyDouble)effectItem.EffectProperty.Properties[0]).Value = value;
                    if (!isPartOfAction)
                        this.History.Commit();
                }
            }
        }

        public string ZoomName
        {
            get
            {
                return ((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).Name + ":";
            }
        }

        public double ZoomValueMin
        {
            get { return ((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).Min; }
        }

        public double ZoomValueMax
        {
            get { return ((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).Max; }
        }

        /// <summary>
        /// Same pattern as CompensationValue, applied to property index 1 with its own history
        /// name.
        /// </summary>
        public double ZoomValue
        {
            get
            {
                return ((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).Value;
            }
            set
            {
                // Equal values return early, so no history entry is recorded.
                if (ZoomValue != value)
                {
                    // Inside a drag the drag handlers own the transaction, so only standalone
                    // edits start and commit one here.
                    if (!isPartOfAction)
                    {
                        this.History.Start("ZoomValue", this.GetEffectPropertiesChangedAction(), true);
                        this.NotifyStartPropertyChange();
                    }

                    ((FXPropertyDouble)effectItem.EffectProperty.Properties[1]).Value = value;
                    if (!isPartOfAction)
                        this.History.Commit();
                }
            }
        }

        public string AutoZoomName
        {
            get
            {
                return ((FXPropertyBool)effectItem.EffectProperty.Properties[2]).Name + ":";
            }
        }

        /// <summary>
        /// This setter does not consult isPartOfAction. Every real change to the flag opens and
        /// commits its own transaction, even if a numeric drag is in progress.
        /// </summary>
        public bool AutoZoomValue
        {
            get { return ((FXPropertyBool)effectItem.EffectProperty.Properties[2]).Value; }
            set 
            {
                if (AutoZoomValue != value)
                {
                    this.History.Start("AutoZoomValue", this.GetEffectPropertiesChangedAction(), true);
                    this.NotifyStartPropertyChange();
                    ((FXPropertyBool)effectItem.EffectProperty.Properties[2]).Value = value;
                    this.History.Commit();
                }
            }
        }

        #region Methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Looks up the named controls in the loaded view and hooks their edit and drag events. A
        /// control that FindName does not return, or that is not of the expected type, is skipped,
        /// so a view lacking one still loads.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
            FrameworkElement fe = (FrameworkElement)sender;

            // Unload detaches the value-change handlers, so attach them again on every load;
            // removing first keeps the first load from subscribing twice.
            effectItem.EffectProperty.Properties[0].PropertyChanged -= Compensation_PropertyChanged;
            effectItem.EffectProperty.Properties[0].PropertyChanged += Compensation_PropertyChanged;
            effectItem.EffectProperty.Properties[1].PropertyChanged -= Zoom_PropertyChanged;
            effectItem.EffectProperty.Properties[1].PropertyChanged += Zoom_PropertyChanged;
            effectItem.EffectProperty.Properties[2].PropertyChanged -= AutoZoom_PropertyChanged;
            effectItem.EffectProperty.Properties[2].PropertyChanged += AutoZoom_PropertyChanged;

            // Each value editor and slider thumb gets a start/complete pair. This makes a drag
            // from either control a single transaction, and both controls for one property use the
            // same history name.
            ValueEditor compensationValueEditor = fe.FindName("CompensationValueEditor") as ValueEditor;
            if (compensationValueEditor != null)
            {
                compensationValueEditor.PreValueEdit += OnPreValueEdit;
                compensationValueEditor.ValueDragStarted += OnCompensationValueEditorValueDragStarted;
                compensationValueEditor.ValueDragCompleted += OnCompensationValueEditorValueDragCompleted;
            }

            FrameworkElement fe_c_slider = fe.FindName("CompensationValueSlider") as FrameworkElement;
            Thumb compensationValueSliderThumb = null;
            if (fe_c_slider != null)
            {
                // The thumb is a part inside the slider's template rather than in fe's name scope,
                // so it is found with FindChildByName instead of FindName.
                compensationValueSliderThumb = fe_c_slider.FindChildByName("sliderThumb") as Thumb;
            }
            if (compensationValueSliderThumb != null)
            {
                compensationValueSliderThumb.DragStarted += compensationValueSliderThumb_DragStarted;
                compensationValueSliderThumb.DragCompleted += compensationValueSliderThumb_DragCompleted;
            }

            ValueEditor zoomValueEditor = fe.FindName("ZoomValueEditor") as ValueEditor;
            if (zoomValueEditor != null)
            {
                zoomValueEditor.PreValueEdit += OnPreValueEdit;
                zoomValueEditor.ValueDragStarted += OnZoomValueEditorValueDragStarted;
                zoomValueEditor.ValueDragCompleted += OnZoomValueEditorValueDragCompleted;
            }

            FrameworkElement fe_z_slider = fe.FindName("ZoomValueSlider") as FrameworkElement;
            Thumb zoomValueSliderThumb = null;
            if (fe_z_slider != null)
            {
                zoomValueSliderThumb = fe_z_slider.FindChildByName("sliderThumb") as Thumb;
            }
            if (zoomValueSliderThumb != null)
            {
                zoomValueSliderThumb.DragStarted += zoomValueSliderThumb_DragStarted;
                zoomValueSliderThumb.DragCompleted += zoomValueSliderThumb_DragCompleted;
            }

            ToggleButton autoZoomValueCheckBox = fe.FindName("AutoZoomValueCheckBox") as ToggleButton;
            if (autoZoomValueCheckBox != null)
            {
                // A preview mouse-down tunnels before the toggle button handles the click, so
                // toggleButton_PreviewMouseLeftButtonDown runs before the check state changes.
                autoZoomValueCheckBox.PreviewMouseLeftButtonDown += toggleButton_PreviewMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Looks up the same names as OnDataTypeUILoaded so that each handler it added is removed
        /// again. This stops the unloaded controls and effect properties from keeping references to
        /// this view model.
        /// </summary>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            FrameworkElement fe = (FrameworkElement)sender;

            ValueEditor compensationValueEditor = fe.FindName("CompensationValueEditor") as ValueEditor;
            if (compensationValueEditor != null)
            {
                compensationValueEditor.PreValueEdit -= OnPreValueEdit;
                compensationValueEditor.ValueDragStarted -= OnCompensationValueEditorValueDragStarted;
                compensationValueEditor.ValueDragCompleted -= OnCompensationValueEditorValueDragCompleted;
            }

            FrameworkElement fe_c_slider = fe.FindName("CompensationValueSlider") as FrameworkElement;
            Thumb compensationValueSliderThumb = null;
            if (fe_c_slider != null)
            {
                compensationValueSliderThumb = fe_c_slider.FindChildByName("sliderThumb") as Thumb;
            }
            if (compensationValueSliderThumb != null)
            {
                compensationValueSliderThumb.DragStarted -= compensationValueSliderThumb_DragStarted;
                compensationValueSliderThumb.DragCompleted -= compensationValueSliderThumb_DragCompleted;
            }

            ValueEditor zoomValueEditor = fe.FindName("ZoomValueEditor") as ValueEditor;
            if (zoomValueEditor != null)
            {
                zoomValueEditor.PreValueEdit -= OnPreValueEdit;
                zoomValueEditor.ValueDragStarted -= OnZoomValueEditorValueDragStarted;
                zoomValueEditor.ValueDragCompleted -= OnZoomValueEditorValueDragCompleted;
            }

            FrameworkElement fe_z_slider = fe.FindName("ZoomValueSlider") as FrameworkElement;
            Thumb zoomValueSliderThumb = null;
            if (fe_z_slider != null)
            {
                zoomValueSliderThumb = fe_z_slider.FindChildByName("sliderThumb") as Thumb;
            }
            if (zoomValueSliderThumb != null)
            {
                zoomValueSliderThumb.DragStarted -= zoomValueSliderThumb_DragStarted;
                zoomValueSliderThumb.DragCompleted -= zoomValueSliderThumb_DragCompleted;
            }

            ToggleButton autoZoomValueCheckBox = fe.FindName("AutoZoomValueCheckBox") as ToggleButton;
            if (autoZoomValueCheckBox != null)
            {
                autoZoomValueCheckBox.PreviewMouseLeftButtonDown -= toggleButton_PreviewMouseLeftButtonDown;
            }

            // Detached here; if the same view model's UI is loaded again after this,
            // OnDataTypeUILoaded attaches them again.
            effectItem.EffectProperty.Properties[0].PropertyChanged -= Compensation_PropertyChanged;
            effectItem.EffectProperty.Properties[1].PropertyChanged -= Zoom_PropertyChanged;
            effectItem.EffectProperty.Properties[2].PropertyChanged -= AutoZoom_PropertyChanged;
        }

        #endregion

        #region Event handler

        /// <summary>
        /// Sets isPartOfAction before opening the transaction. Every CompensationValue write during
        /// the drag then skips its own Start and Commit and lands in this one transaction.
        /// </summary>
        private void OnCompensationValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            this.History.Start("CompensationValue", this.GetEffectPropertiesChangedAction(), true);
            this.NotifyStartPropertyChange();
        }

        /// <summary>
        /// Closes the drag's transaction, making all values written since the drag started a single
        /// undo step. Clearing the flag afterwards returns later setter calls to managing their own
        /// transactions.
        /// </summary>
        private void OnCompensationValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Same bracketing as the value editor drag but for the slider thumb, under the same
        /// CompensationValue history name, so undo treats both controls alike.
        /// </summary>
        void compensationValueSliderThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            isPartOfAction = true;
            this.History.Start("CompensationValue", this.GetEffectPropertiesChangedAction(), true);
            this.NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the thumb drag as one undo step and re-enables per-write transactions in the
        /// setter.
        /// </summary>
        void compensationValueSliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Opens one ZoomValue transaction for the whole value-editor drag; ZoomValue writes during
        /// the drag skip their own transactions.
        /// </summary>
        private void OnZoomValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            this.History.Start("ZoomValue", this.GetEffectPropertiesChangedAction(), true);
            this.NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the zoom drag as a single undo step, then clears the flag.
        /// </summary>
        private void OnZoomValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Thumb counterpart of the zoom value-editor drag, using the same history name.
        /// </summary>
        void zoomValueSliderThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            isPartOfAction = true;
            this.History.Start("ZoomValue", this.GetEffectPropertiesChangedAction(), true);
            this.NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the zoom thumb drag and restores per-write transactions.
        /// </summary>
        void zoomValueSliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Relays only a change to the effect property's Value as CompensationValue so bindings on
        /// this view model refresh. Changes to other members, such as Name, Min or Max, raise
        /// nothing, so the label and range bindings keep their earlier values.
        /// </summary>
        void Compensation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("CompensationValue");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Relays the zoom property's Value change as ZoomValue; other property names are ignored.
        /// </summary>
        void Zoom_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("ZoomValue");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Relays the flag's Value change as AutoZoomValue so the checkbox binding follows edits
        /// made outside the panel.
        /// </summary>
        void AutoZoom_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    OnPropertyChanged("AutoZoomValue");
                    break;
                default:
                    break;
            }
        }

        #endregion

    }
}
