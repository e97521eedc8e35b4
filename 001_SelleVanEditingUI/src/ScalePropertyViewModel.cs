/*
 * Presents an FXPropertyScale model as editable horizontal and vertical scale values for the
 * property palette. Each setter records an undo entry unless a drag or a command has already
 * opened one. For photo and video parts, model scale is converted to and from UI scale using the
 * timeline and visual part dimensions. Three scale presets (fit to screen, scale and fit, original
 * size) are computed from the PropertyManager found as parent, and PresetValueIndex shows which
 * preset the current scale matches. Presets must be rebuilt by ResetPresetValues before the
 * selection is re-evaluated. The isFromData flag decides whether an index change applies a preset
 * or only mirrors the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using SelleVan.Utilities.UndoRedo;
using MediaType = SelleVan.AssetsManager.MediaTypes;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Wraps an SelleVan.Editing.FXPropertyScale.
    /// </summary>
    //ThreadModel:UI
    public sealed class ScalePropertyViewModel : PropertyBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Model-scale value that FitToScreenCommand converts to UI units and writes back; going
        /// through HorizontalScaleConvertTo and then the Horizontal setter stores exactly this
        /// value in the model.
        /// </summary>
        private const double NORMAL_HORIZONTAL = 100;

        /// <summary>
        /// Vertical counterpart of NORMAL_HORIZONTAL, converted with VerticalScaleConvertTo before
        /// FitToScreenCommand compares and assigns it.
        /// </summary>
        private const double NORMAL_VERTICAL = 100;

        /// <summary>
        /// While true, UpdateData applies a preset but does not write
        /// EditingSolution.TimelineScaleSelection; OnTimelineFormatChanged sets it around its
        /// reselection so that reselection is not recorded as the chosen default.
        /// </summary>
        private bool suppressRememberDefaultScale;
        /// <summary>
        /// Starts true, so PresetValueIndex changes are ignored until the first
        /// UpdateSelectedItemStatusFromData finishes. While true, OnPresetValueIndexChanged returns
        /// before UpdateData, so the index only reflects the model.
        /// </summary>
        private bool isFromData = true;
        /// <summary>
        /// Indexes 0, 1 and 2 hold fit to screen, scale and fit and original size in model units,
        /// in the same order as the first three headers. The list stays empty until
        /// ResetPresetValues runs with all dimensions positive.
        /// </summary>
        private IList<PresetValue> presetValues = new List<PresetValue>();

        /// <summary>
        /// The three fixed headers line up by index with presetValues. A fourth custom header is
        /// appended when the current scale matches no preset and removed again when one matches, so
        /// Count is either presetValues.Count or one more.
        /// </summary>
        private ObservableCollection<string> _presetItemHeaders = new ObservableCollection<string>()
        {
            Strings.PropertyPaletteFitToScreenItemHeader,
			Strings.PropertyPaletteScaleAndFitItemHeader,
			Strings.PropertyPaletteOriginalSizeItemHeader
		};

        #endregion //Fields


        #region Construction

        //Constructor
        public ScalePropertyViewModel(FXPropertyScale property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        #endregion //Construction


        #region Properties
        /// <summary>
        /// Defaults to 0. WPF invokes OnPresetValueIndexChanged only when the stored value actually
        /// changes, so re-selecting the same index does not reapply a preset.
        /// </summary>
        public static readonly DependencyProperty PresetValueIndexProperty =
            DependencyProperty.Register("PresetValueIndex", typeof(int), typeof(ScalePropertyViewModel),
                new UIPropertyMetadata(0, OnPresetValueIndexChanged));

        /// <summary>
        /// Bound list for the preset selector; it can grow to four entries and shrink back to
        /// three, as described on the field.
        /// </summary>
        public ObservableCollection<string> PresetItemHeaders
        {
            get => _presetItemHeaders;
        }

        /// <summary>
        /// Lock that keeps the two scale axes proportional; the flag is read from and written to
        /// the model without unit conversion.
        /// </summary>
        public bool IsProportion
        {
            get => ((FXPropertyScale)this.model).IsProportion;
            set
            {
                // Writing the current value is a no-op, so no empty undo entry is recorded.
                if (IsProportion != value)
                {
                    // Inside a drag or FitToScreenCommand, isPartOfAction is true and the change
                    // joins the history entry that is already open, instead of opening its own.
                    if (!this.isPartOfAction)
                    {
                        History.Start("IsProportion", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyScale)this.model).IsProportion = value;
                    

                    if (!this.isPartOfAction)
                        History.Commit();
                }
            }
        }

        /// <summary>
        /// Model default converted to UI units for the horizontal editor.
        /// </summary>
        public double DefaultHorizontal
        {
            get
            {
                return HorizontalScaleConvertTo(((FXPropertyScale)this.model).DefaultHorizontal);
            }
        }

        /// <summary>
        /// Read and written in UI units. The getter converts the model value with
        /// HorizontalScaleConvertTo, and the setter converts back before storing, so model and UI
        /// values differ only for photo and video parts.
        /// </summary>
        public double Horizontal
        {
            get
            {
                return HorizontalScaleConvertTo(((FXPropertyScale)this.model).Horizontal);
            }
            set
            {
                // The comparison is in UI units, after conversion, so a value that converts to the
                // current one records nothing.
                if (Horizontal != value)
                {
                    if (!this.isPartOfAction)
                    {
                        History.Start("Horizontal", this.GetEffectPropertiesChangedAction(), true);

                        //Supporting the New Undo Reminder functionality
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyScale)this.model).Horizontal = HorizontalScaleConvertBack(value);

                    if (!this.isPartOfAction)
                        History.Commit();
                }
            }
        }

        /// <summary>
        /// Upper bound in UI units; it is converted with the same factor as Horizontal, so the
        /// editor range tracks timeline and visual part size.
        /// </summary>
        public double MaxHorizontal
        {
            get
            {
                return HorizontalScaleConvertTo(((FXPropertyScale)this.model).MaxHorizontal);
            }
        }

        public double MinHorizontal
        {
            get
            {
                return HorizontalScaleConvertTo(((FXPropertyScale)this.model).MinHorizontal);
            }
        }

        /// <summary>
        /// Converted with the vertical factor, which for photo and video is
        /// TimelineResolutionHeight / VisualPartHeight.
        /// </summary>
        public double DefaultVertical
        {
            get
            {
                return VerticalScaleConvertTo(((FXPropertyScale)this.model).DefaultHorizontal);
            }
        }

        /// <summary>
        /// Mirrors Horizontal but uses the height-only vertical conversion. With a 1080-high
        /// timeline and a 540-high photo, model 100 shows as 200.
        /// </summary>
        public double Vertical
        {
            get
            {
                return VerticalScaleConvertTo(((FXPropertyScale)this.model).Vertical);
            }
            // Follows the same history rules as the Horizontal setter: no entry for an unchanged
            // value, and no separate entry during a drag or command.
            set
            {
                if (Vertical != value)
                {
                    if (!this.isPartOfAction)
                    {
                        History.Start("Vertical", this.GetEffectPropertiesChangedAction(), true);

                        //Supporting the New Undo Reminder functionality
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyScale)this.model).Vertical = VerticalScaleConvertBack(value);

                    if (!this.isPartOfAction)
                        History.Commit();
                }
            }
        }

        public double MaxVertical
        {
            get
            {
                return VerticalScaleConvertTo(((FXPropertyScale)this.model).MaxVertical);
            }
        }

        public double MinVertical
        {
            get
            {
                return VerticalScaleConvertTo(((FXPropertyScale)this.model).MinVertical);
            }
        }
        /// <summary>
        /// Selected preset position: 0 to 2 for a preset, or 3 when the custom header is present
        /// and selected.
        /// </summary>
        public int PresetValueIndex
        {
            get => (int)GetValue(PresetValueIndexProperty);
            set => SetValue(PresetValueIndexProperty, value);
        }
        /// <summary>
        /// Static WPF change callback. It applies the newly chosen preset through UpdateData unless
        /// the change came from data-driven reselection.
        /// </summary>
        public static void OnPresetValueIndexChanged(DependencyObject d,
                                   DependencyPropertyChangedEventArgs e)
        {
            ScalePropertyViewModel pD = (ScalePropertyViewModel)d;
            if (pD.isFromData)
            {
                return;
            }

            // The custom index equals presetValues.Count, so UpdateData ignores it and no scale
            // changes.
            int selectedIndex = (int)e.NewValue;

            pD.UpdateData(selectedIndex);
        }

        /// <summary>
        /// Builds a new FitToScreenCommand on every read, bound to this view model.
        /// </summary>
        public ICommand IFitToScreenCommand
        {
            get { return new FitToScreenCommand(this); }
        }

        #endregion //Properties

        #region Base Class Overrides

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Recomputes presets and the selection after a timeline or visual part format change.
        /// Height changes refresh both axes, because the horizontal conversion also uses heights,
        /// while width and aspect ratio changes refresh only the horizontal bindings.
        /// </summary>
        public override void OnTimelineFormatChanged(string formatName)
        {
            base.OnTimelineFormatChanged(formatName);

            switch (formatName)
            {
                case nameof(PropertyManager.TimelineResolutionWidth):
                case nameof(PropertyManager.TimelineAspectRatioValue):
                case nameof(PropertyManager.VisualPartWidth):
                    NotifyHorizontalReleventProperties();
                    break;
                case nameof(PropertyManager.TimelineResolutionHeight):
                case nameof(PropertyManager.VisualPartHeight):
                    NotifyHorizontalReleventProperties();
                    NotifyVerticalReleventProperties();
                    break;

            }

            // Set before the presets are rebuilt so that any preset reapplied by the reselection
            // below is not stored in TimelineScaleSelection; the finally block always clears it.
            this.suppressRememberDefaultScale = true;
            try
            {
                this.ResetPresetValues();
                // transform preset of  scale memorial to pb edit state before
                if (PropertyManager.IsUpdatingBlackBarsVisualPart)
                {
                    // During a black-bar visual part update, only the shown index is synced and no
                    // preset is applied to the model.
                    UpdateSelectedItemStatusFromData();
                }
                else
                {
                    // Here isFromData keeps its current value. When it is false, a changed index
                    // flows into UpdateData and reapplies the matched preset's scale, anchor and
                    // position.
                    UpdateSelectedItemStatus();
                }
            }
            finally
            {
                this.suppressRememberDefaultScale = false;
            }
        }
        #endregion

        #region Base Class Overrides



        /// <summary>
        /// Called when [property property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        protected override void PropertyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts to change notifications named Horizontal, Vertical or PresetTemplate. It
            // re-evaluates which preset the scale matches without writing anything back, because
            // the FromData variant blocks UpdateData.
            base.PropertyPropertyChanged(sender, e);

            // update value to PanningandScanEditor if select a preset.
            if (e.PropertyName == "Horizontal" || e.PropertyName == "Vertical" || e.PropertyName == "PresetTemplate")
            {
                UpdateSelectedItemStatusFromData();
            }
        }

        /// <summary>
        /// Called when [data type UI loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected override void OnDataTypeUILoaded(object sender)
        {
            // Looks up the editors by name in the loaded template; a missing control is simply
            // skipped.
            FrameworkElement mainGrid = (FrameworkElement)sender;

            ValueEditor horizontalEditor = mainGrid.FindName("ValueHEditor") as ValueEditor;
            ValueEditor verticalEditor = mainGrid.FindName("ValueVEditor") as ValueEditor;
            ToggleButton toggleButton = mainGrid.FindName("ScaleLockButton") as ToggleButton;

            // PreValueEdit goes to OnPreValueEdit, which is not declared in this class. The drag
            // events bracket a whole drag into one history entry.
            if (horizontalEditor != null)
            {
                //history record
                horizontalEditor.PreValueEdit += this.OnPreValueEdit;

                //Supporting the New Undo Reminder functionality
                horizontalEditor.ValueDragStarted += this.OnValueHorizontalDragStarted;
                horizontalEditor.ValueDragCompleted += this.OnValueHorizontalDragCompleted;
            }

            if (verticalEditor != null)
            {
                //history record
                verticalEditor.PreValueEdit += this.OnPreValueEdit;

                //Supporting the New Undo Reminder functionality
                verticalEditor.ValueDragStarted += this.OnValueVerticalDragStarted;
                verticalEditor.ValueDragCompleted += this.OnValueVerticalDragCompleted;
            }

            // PreviewMouseLeftButtonDown is routed to toggleButton_PreviewMouseLeftButtonDown,
            // which is not declared in this class.
            if (toggleButton != null)
            {
                toggleButton.PreviewMouseLeftButtonDown += this.toggleButton_PreviewMouseLeftButtonDown;
            }
        }



        /// <summary>
        /// Called when [data type UI un loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            // Removes every handler that OnDataTypeUILoaded attached, looking the controls up by
            // the same names, so a load and unload cycle leaves no duplicate subscriptions.
            FrameworkElement mainGrid = (FrameworkElement)sender;

            ValueEditor horizontalEditor = mainGrid.FindName("ValueHEditor") as ValueEditor;
            ValueEditor verticalEditor = mainGrid.FindName("ValueVEditor") as ValueEditor;
            ToggleButton toggleButton = mainGrid.FindName("ScaleLockButton") as ToggleButton;

            if (horizontalEditor != null)
            {
                //history record
                horizontalEditor.PreValueEdit -= this.OnPreValueEdit;

                //Supporting the New Undo Reminder functionality
                horizontalEditor.ValueDragStarted -= this.OnValueHorizontalDragStarted;
                horizontalEditor.ValueDragCompleted -= this.OnValueHorizontalDragCompleted;
            }

            if (verticalEditor != null)
            {
                //history record
                verticalEditor.PreValueEdit -= this.OnPreValueEdit;

                //Supporting the New Undo Reminder functionality
                verticalEditor.ValueDragStarted -= this.OnValueVerticalDragStarted;
                verticalEditor.ValueDragCompleted -= this.OnValueVerticalDragCompleted;
            }

            if (toggleButton != null)
            {
                toggleButton.PreviewMouseLeftButtonDown -= this.toggleButton_PreviewMouseLeftButtonDown;
            }
        }
        #endregion

        #region Event Handling Methods

        /// <summary>
        /// Opens one "Horizontal" entry for the whole drag. Setting isPartOfAction first makes each
        /// intermediate Horizontal set during the drag skip its own Start/Commit.
        /// </summary>
        private void OnValueHorizontalDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;

            History.Start("Horizontal", this.GetEffectPropertiesChangedAction(), true);

            //Supporting the New Undo Reminder functionality
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Closes the drag entry and only then clears isPartOfAction, so later single edits record
        /// their own entries again.
        /// </summary>
        private void OnValueHorizontalDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Vertical twin of OnValueHorizontalDragStarted, with one "Vertical" entry for the whole
        /// drag.
        /// </summary>
        private void OnValueVerticalDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;

            History.Start("Vertical", this.GetEffectPropertiesChangedAction(), true);

            //Supporting the New Undo Reminder functionality
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the drag's entry, then restores normal per-edit history.
        /// </summary>
        private void OnValueVerticalDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        #endregion //Event Handling Methods
        #region FitToScreenCommand
        /// <summary>
        /// Resets both axes to the model value 100 in a single undoable "FitToScreen" step. It does
        /// not touch the preset index, anchor or position.
        /// </summary>
        private class FitToScreenCommand : ViewModelCommandBase<ScalePropertyViewModel>
        {
            public FitToScreenCommand(ScalePropertyViewModel viewModel) : base(viewModel)
            {
            }

            public override void Execute(object parameter)
            {
                // Both targets are converted to UI units so they can be compared with, and
                // assigned through, the UI-unit Horizontal and Vertical properties.
                double defaultScale = viewModel.HorizontalScaleConvertTo(NORMAL_HORIZONTAL);
                double horizon = viewModel.VerticalScaleConvertTo(NORMAL_VERTICAL);

                // Does nothing when both axes already show the target, so no empty history entry
                // is recorded.
                if (viewModel.Horizontal != defaultScale
                    || viewModel.Vertical != horizon)
                {
                    // With isPartOfAction true, the two setter calls below join this entry instead
                    // of opening two entries of their own.
                    viewModel.isPartOfAction = true;
                    viewModel.History.Start("FitToScreen", viewModel.GetEffectPropertiesChangedAction(), true);
                    viewModel.NotifyStartPropertyChange();

                    viewModel.Horizontal = defaultScale;
                    viewModel.Vertical = horizon;

                    viewModel.History.Commit();
                    viewModel.isPartOfAction = false;
                }
            }
        }
        #endregion //FitToScreenCommand

        #region preset values
        /// <summary>
        /// Rebuilds the presets and, only when the model's PresetTemplate is 0 (fit to screen) and
        /// presets exist, reapplies that preset without an undo entry. For example, a template of 1
        /// returns at once and leaves the scale unchanged.
        /// </summary>
        internal void ReapplyFitToScreenTemplate()
        {
            ResetPresetValues();

            int index = (int)((FXPropertyScale)this.model).PresetTemplate;
            // The guard lets execution continue only for index 0 with a non-empty preset list.
            if (index != 0 || index >= presetValues.Count)
            {
                return;
            }

            SetScaleAndPosition(presetValues[index].ScaleHorizontal, presetValues[index].ScaleVertical, index, false);
        }

        /// <summary>
        /// Recomputes all three presets from the current dimensions and rotation. If a parent
        /// PropertyManager reports any non-positive timeline or visual part size, it returns early
        /// and the previous presets stay as they were.
        /// </summary>
        internal void ResetPresetValues()
        {
            // for checking the resolution is set.
            PropertyManager propertyManager = this.FindParent<PropertyManager>();
            if (propertyManager is not null)
            {
                if (propertyManager.TimelineResolutionWidth <= 0 ||
                    propertyManager.TimelineResolutionHeight <= 0 ||
                    propertyManager.VisualPartWidth <= 0 ||
                    propertyManager.VisualPartHeight <= 0)
                {
                    return;
                }
            }
            // Clears the list and adds the three presets in the same order as the three fixed
            // headers.
            presetValues.Clear();
            presetValues.Add(CalcFitToScreenValues());
            presetValues.Add(CalcScaleAndFitValues());
            presetValues.Add(CalcOriginalSizeValues());
        }

        /// <summary>
        /// Runs the reselection with isFromData true, so setting PresetValueIndex only updates the
        /// selector. The flag is left false afterwards, which enables user-driven preset changes
        /// from then on.
        /// </summary>
        internal void UpdateSelectedItemStatusFromData()
        {
            isFromData = true;
            UpdateSelectedItemStatus();
            isFromData = false;
        }

        /// <summary>
        /// For a primary source item with a visible black-bar filler, selects the stored
        /// PresetTemplate when the item's own preset value for that template matches the model's
        /// horizontal scale. It returns false so the generic matching runs when there is no such
        /// item, the template is out of range, or the value is non-positive or different.
        /// </summary>
        bool TrySelectTemplateOfBlackBarRemovedItem()
        {
            PropertyManager propertyManager = this.FindParent<PropertyManager>();
            var primaryItem = propertyManager?.GetPrimarySourceItem();
            if (primaryItem is null || primaryItem.IsBlackBarFillerVisible == false)
            {
                return false;
            }

            var index = (int)((FXPropertyScale)this.model).PresetTemplate;
            if (index < 0 || index >= presetValues.Count)
            {
                return false;
            }

            var script = (DefaultScaleType)index;
            var value = primaryItem.GetScalePresetValue(script, EditingViewSolution.Current.Setting);
            if (value <= 0 || DoubleUtilities.AreClose(value, ((FXPropertyScale)this.model).Horizontal) == false)
            {
                return false;
            }

            // A match means the custom header is no longer needed, so it is removed before the
            // index is set.
            if (this._presetItemHeaders.Count > presetValues.Count)
            {
                this._presetItemHeaders.RemoveAt(presetValues.Count);
            }
            // The previous flag value is restored in finally instead of being forced to false, so
            // a caller that is already in data mode stays in it.
            bool oldIsFromData = isFromData;
            isFromData = true;
            try
            {
                this.PresetValueIndex = index;
            }
            finally
            {
                isFromData = oldIsFromData;
            }
            return true;
        }

        /// <summary>
        /// Selects the preset that matches the model's current scale, or appends and selects the
        /// custom header. It does nothing while presetValues is empty, so ResetPresetValues must
        /// run first.
        /// </summary>
        void UpdateSelectedItemStatus()
        {
            if (presetValues.Count == 0)
                return;

            if (TrySelectTemplateOfBlackBarRemovedItem())
            {
                return;
            }

            // Rotation is read here but only the two scale values are compared below.
            RotationDoublePropertyViewModel rotaitonValue = (RotationDoublePropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Rotation);
            PresetValue value = new PresetValue()
            {
                ScaleHorizontal = ((FXPropertyScale)this.model).Horizontal,
                ScaleVertical = ((FXPropertyScale)this.model).Vertical,
                Rotation = rotaitonValue.Value
            };

            //get the value of anchor point and position
            AnchorPointPositionPropertyViewModel anchorPointPropery = (AnchorPointPositionPropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.AnchorPoint);
            PositionPositionPropertyViewModel positionPropery = (PositionPositionPropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Position);

            // Walks the presets with the stored template first, so when two presets give the same
            // scale the one last applied wins.
            foreach (var index in GetPresetMatchOrder())
            {
                PresetValue presetValue = presetValues[index];
                // find if value is match
                if (DoubleUtilities.AreClose(value.ScaleHorizontal, presetValue.ScaleHorizontal)
                    && DoubleUtilities.AreClose(value.ScaleVertical, presetValue.ScaleVertical))
                {
                    PropertyManager propertyManager = this.FindParent<PropertyManager>();
                    // The last preset (original size) matches on scale alone. Any other preset
                    // also needs the anchor at the visual part's centre and the position at the
                    // timeline's centre; for example, on a 1920x1080 timeline the position must be
                    // close to (960, 540).
                    if (index == presetValues.Count - 1
                        || (DoubleUtilities.AreClose(anchorPointPropery.ValueX, 0.5 * propertyManager.VisualPartWidth)
                            && DoubleUtilities.AreClose(anchorPointPropery.ValueY, 0.5 * propertyManager.VisualPartHeight)
                            && DoubleUtilities.AreClose(positionPropery.ValueX, 0.5 * propertyManager.TimelineResolutionWidth)
                            && DoubleUtilities.AreClose(positionPropery.ValueY, 0.5 * propertyManager.TimelineResolutionHeight)))
                    {
                        if (this._presetItemHeaders.Count > presetValues.Count)
                        {
                            this._presetItemHeaders.RemoveAt(presetValues.Count);
                        }
                        this.PresetValueIndex = index;
                        return;
                    }

                    // The scale matches but the placement is off-centre, so the selection becomes
                    // custom. The header is added only once, which keeps at most four entries.
                    if (this._presetItemHeaders.Count == presetValues.Count)
                    {
                        this._presetItemHeaders.Add(Strings.PropertyPaletteCustomItemHeader);
                    }
                    this.PresetValueIndex = this._presetItemHeaders.Count - 1;
                    return;
                }

            }
            // No preset matched; the custom header is reused if present, otherwise appended, and
            // then selected as the last index.
            if (this._presetItemHeaders.Count == presetValues.Count)
            {
                this._presetItemHeaders.Add(Strings.PropertyPaletteCustomItemHeader);
            }
            this.PresetValueIndex = this._presetItemHeaders.Count - 1;
        }

        /// <summary>
        /// Yields preset indexes with the model's PresetTemplate first, falling back to the
        /// configured default scale if the template is out of range, followed by the remaining
        /// indexes in ascending order. With template 2 the order is 2, 0, 1. If neither value is in
        /// range the order is 0, 1, 2, because no index equals the preferred one.
        /// </summary>
        IEnumerable<int> GetPresetMatchOrder()
        {
            int preferred = (int)((FXPropertyScale)this.model).PresetTemplate;
            if (preferred < 0 || preferred >= presetValues.Count)
                preferred = (int)EditingSolution.Configuration.Editing.DefaultScale;

            // 1) Try preferred first
            if (preferred >= 0 && preferred < presetValues.Count)
                yield return preferred;

            // 2) Then remaining indexes in order (never revisit preferred)
            for (int i = 0; i < presetValues.Count; i++)
            {
                if (i != preferred)
                    yield return i;
            }
        }

        /// <summary>
        /// Returns the first preset whose rotation and both scales are close to the given value, or
        /// -1 when none matches.
        /// </summary>
        int IndexOfPresetValues(PresetValue value)
        {
            for (int i = 0; i < presetValues.Count; i++)
            {
                if (DoubleUtilities.AreClose(presetValues[i].Rotation, value.Rotation)
                    && DoubleUtilities.AreClose(presetValues[i].ScaleHorizontal, value.ScaleHorizontal)
                    && DoubleUtilities.AreClose(presetValues[i].ScaleVertical, value.ScaleVertical))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Applies the preset at selectedIndex. Indexes outside the preset list, including the
        /// custom entry, are ignored.
        /// </summary>
        void UpdateData(int selectedIndex)
        {
            if (presetValues.Count > 0
                && selectedIndex > -1
                && (int)selectedIndex < presetValues.Count)
            {
                PropertyManager propertyManager = this.FindParent<PropertyManager>();
                var primaryItem = propertyManager?.GetPrimarySourceItem();
                // Scale and fit on a primary item with a pillar-box effect takes a separate path.
                // It removes the black-bar filler and scales to the value that the removal
                // returns, all inside one history entry.
                if (selectedIndex == (int)DefaultScaleType.ScaleAndFit && primaryItem is not null
                    && primaryItem.IsExistPillarBoxEffect)
                {
                    // ScaleAndFit = > Original Size
                    History.Start("Set AnchorPoint, Position And Scale", () => EditingViewSolution.OnTimelineChanged());
                    // Returns the scale to use; when the result is not positive, the filler is
                    // still removed but the scale is left as it is.
                    var preScale = primaryItem.RemoveBlackBarFillerForScaleAndFit(EditingViewSolution.Current.Setting);
                    propertyManager.UpdatePropertiesForRidBlackBars(false, true);
                    // While this static flag is set, SetScaleAndPosition skips its own
                    // Start/Commit, so its changes land in the entry opened just above. The
                    // finally block always clears the flag.
                    PropertyManager.IsStartingRidBlackBarsOnHistory = true;
                    try
                    {
                        if (preScale > 0)
                        {
                            SetScaleAndPosition(preScale, preScale, selectedIndex, true);
                        }
                    }
                    finally
                    {
                        PropertyManager.IsStartingRidBlackBarsOnHistory = false;
                    }
                    History.Commit();
                }
                else
                {
                    // The ordinary path: the preset's stored model values, with anchor and
                    // position centred, recorded as one undoable step.
                    SetScaleAndPosition(presetValues[selectedIndex].ScaleHorizontal, presetValues[selectedIndex].ScaleVertical, selectedIndex, true);
                }

                // Remembers the user's choice as the timeline default, except during the
                // reselection in OnTimelineFormatChanged.
                if (!suppressRememberDefaultScale)
                {
                    EditingSolution.TimelineScaleSelection = (DefaultScaleType)selectedIndex;
                }
            }
        }

        /// <summary>
        /// Applies a stored preset with no undo entry and without touching TimelineScaleSelection.
        /// The presets hold the rotation in effect at the last ResetPresetValues, so they are only
        /// current if that ran after the rotation changed.
        /// </summary>
        public void UpdateDataFromRotation(int selectedIndex)
        {
            if (presetValues.Count > 0
                && selectedIndex > -1
                && (int)selectedIndex < presetValues.Count)
            {
                SetScaleAndPosition(presetValues[selectedIndex].ScaleHorizontal, presetValues[selectedIndex].ScaleVertical, selectedIndex, false);
            }
        }

        /// <summary>
        /// Returns true only when the timeline setting has overscan, the visual part's aspect ratio
        /// value is close to the setting's aspect ratio but not to the real display ratio, and the
        /// rotation value is an exact multiple of 2π (zero included).
        /// </summary>
        bool CheckSetValueForOverScan()
        {
            PropertyManager propertyManager = this.FindParent<PropertyManager>();
            double realAspectRatio = VMDHelper.GetRealDisplayAspectRatio(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);
            double visualPartARratio = propertyManager.VisualPartAspectRatioValue;
            bool isTimelineHasOverscan = VMDHelper.HasOverScan(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);
            RotationDoublePropertyViewModel rotaitonValue = (RotationDoublePropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Rotation);
            if (isTimelineHasOverscan &&
                DoubleUtilities.AreClose(propertyManager.VisualPartAspectRatioValue, EditingViewSolution.Current.Setting.AspectRatio.DoubleValue) &&
                !DoubleUtilities.AreClose(visualPartARratio, realAspectRatio) &&
                (rotaitonValue.Value % (2 * Math.PI)) == 0   )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Computes the uniform scale that fits the whole visual part, rotated by the current
        /// rotation, inside the timeline frame. On the overscan case from CheckSetValueForOverScan
        /// it returns the scale and fit values instead.
        /// </summary>
        PresetValue CalcFitToScreenValues()
        {
            double scaleH = ((FXPropertyScale)this.model).Horizontal;
            double scaleV = ((FXPropertyScale)this.model).Vertical;

            PropertyManager propertyManager = this.FindParent<PropertyManager>();

            double result;
            double timelineARatio = VMDHelper.GetRealDisplayAspectRatio(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);
            double visualPartARratio = propertyManager.VisualPartAspectRatioValue;
            var vr = VMDResolution.FromInt((int)propertyManager.VisualPartWidth, (int)propertyManager.VisualPartHeight);
            var ar = VMDAspectRatio.FromAspectRatio(propertyManager.VisualPartAspectRatio);
            bool isVisualPartHasOverScan = VMDHelper.HasOverScan(vr, ar);
            bool isTimelineHasOverscan = VMDHelper.HasOverScan(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);

            if (CheckSetValueForOverScan())
            {
                return CalcScaleAndFitValues();
            }
            bool bUseAppointARforCalFitToScreen = false;

            // The nominal visual part aspect ratio is used only when neither side has overscan and
            // the two aspect ratio values are close. Otherwise the real display ratio derived from
            // the visual part's dimensions is used.
            if (!isVisualPartHasOverScan && DoubleUtilities.AreClose(propertyManager.TimelineAspectRatioValue, propertyManager.VisualPartAspectRatioValue) && !isTimelineHasOverscan)
            {
                bUseAppointARforCalFitToScreen = true;
            }
            if (!bUseAppointARforCalFitToScreen)
            {
                visualPartARratio = VMDHelper.GetRealDisplayAspectRatio(VMDResolution.FromInt((int)propertyManager.VisualPartWidth, (int)propertyManager.VisualPartHeight), VMDAspectRatio.FromAspectRatio(propertyManager.VisualPartAspectRatio));
            }

            RotationDoublePropertyViewModel rotaitonValue = (RotationDoublePropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Rotation);
            // Rotation is stored in degrees and converted to radians. The box below is the rotated
            // visual part's bounding rectangle, with height taken as width / aspect ratio; at 90
            // degrees its width and height swap.
            double rotatRad = rotaitonValue.Value * Math.PI / 180;
            // calculation the bounding width and height
            double rectW = Math.Abs(Math.Cos(rotatRad)) * propertyManager.VisualPartWidth + Math.Abs(Math.Sin(rotatRad)) * propertyManager.VisualPartWidth / visualPartARratio;
            double rectH = Math.Abs(Math.Sin(rotatRad)) * propertyManager.VisualPartWidth + Math.Abs(Math.Cos(rotatRad)) * propertyManager.VisualPartWidth / visualPartARratio;
            double ARBoundRect = rectW / rectH;
            double timelineWidth = propertyManager.TimelineResolutionWidth;
            double targetHeight = propertyManager.TimelineResolutionWidth / timelineARatio;
            double multiplier;
            // A box narrower than the timeline is limited by height, otherwise by width. For
            // example, 1440 wide at 4/3 on a 1920-wide 16/9 timeline gives rectH 1080,
            // targetHeight 1080 and multiplier 1.
            if (ARBoundRect <= timelineARatio) // timeline ar is bigger , base height
            {
                multiplier = targetHeight / rectH;

            }
            else
            {
                multiplier = timelineWidth / rectW;
            }

            // Converts the multiplier to a percent, correcting by the ratio tAR / vAR when the
            // part is narrower. Continuing the example: 100 * (1 * 1440 * 16/9) / (1920 * 4/3) =
            // 100 * 2560 / 2560 = 100.
            if (visualPartARratio < timelineARatio)
            {
                result = 100 * ((multiplier * propertyManager.VisualPartWidth * timelineARatio) / (propertyManager.TimelineResolutionWidth * visualPartARratio));
            }
            else
            {
                result = 100 * (multiplier * propertyManager.VisualPartWidth / propertyManager.TimelineResolutionWidth);
            }

            // A non-positive result keeps the model's current scale, so the preset then equals the
            // present value rather than zero.
            if (result > 0)
            {
                scaleH = result;
                scaleV = result;
            }
            return new PresetValue() { ScaleHorizontal = scaleH, ScaleVertical = scaleV, Rotation = rotaitonValue.Value };
        }

        /// <summary>
        /// Computes the uniform scale at which the visual part covers the whole timeline frame,
        /// rotated by the current rotation. It uses the same aspect ratio choice as
        /// CalcFitToScreenValues but measures the timeline's bounding box against the visual part.
        /// </summary>
        PresetValue CalcScaleAndFitValues()
        {
            double scaleH = ((FXPropertyScale)this.model).Horizontal;
            double scaleV = ((FXPropertyScale)this.model).Vertical;

            PropertyManager propertyManager = this.FindParent<PropertyManager>();

            double result;
            double timelineARatio = VMDHelper.GetRealDisplayAspectRatio(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);
            double visualPartARratio = propertyManager.VisualPartAspectRatioValue;
            var vr = VMDResolution.FromInt((int)propertyManager.VisualPartWidth, (int)propertyManager.VisualPartHeight);
            var ar = VMDAspectRatio.FromAspectRatio(propertyManager.VisualPartAspectRatio);
            bool isVisualPartHasOverScan = VMDHelper.HasOverScan(vr, ar);
            bool isTimelineHasOverscan = VMDHelper.HasOverScan(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);

            bool bUseAppointARforCalFitToScreen = false;

            if (!isVisualPartHasOverScan && DoubleUtilities.AreClose(propertyManager.TimelineAspectRatioValue, propertyManager.VisualPartAspectRatioValue) && !isTimelineHasOverscan)
            {
                bUseAppointARforCalFitToScreen = true;
            }
            if (!bUseAppointARforCalFitToScreen)
            {
                visualPartARratio = VMDHelper.GetRealDisplayAspectRatio(VMDResolution.FromInt((int)propertyManager.VisualPartWidth, (int)propertyManager.VisualPartHeight), VMDAspectRatio.FromAspectRatio(propertyManager.VisualPartAspectRatio));
            }

            RotationDoublePropertyViewModel rotaitonValue = (RotationDoublePropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Rotation);
            double rotatRad = rotaitonValue.Value * Math.PI / 180;
            // calculation the bounding width and height
            double rectW = Math.Abs(Math.Cos(rotatRad)) * propertyManager.TimelineResolutionWidth + Math.Abs(Math.Sin(rotatRad)) * propertyManager.TimelineResolutionWidth / timelineARatio;
            // At 0 degrees the box is the timeline itself: 1920 wide and 1920 / (16/9) = 1080
            // high.
            double rectH = Math.Abs(Math.Sin(rotatRad)) * propertyManager.TimelineResolutionWidth + Math.Abs(Math.Cos(rotatRad)) * propertyManager.TimelineResolutionWidth / timelineARatio;
            double ARBoundRect = rectW / rectH;

            double multiplier;
            // When the box is narrower than the part, the part's height is matched to the box
            // height; otherwise its width is matched to the box width. With a 1440-wide 4/3 part,
            // 16/9 ≥ 4/3, so the multiplier is 1920 / 1440 ≈ 1.333.
            if (ARBoundRect < visualPartARratio)// timeline.ar < item.ar, fill height first
            {
                multiplier = rectH * visualPartARratio / propertyManager.VisualPartWidth;
            }
            else // fill width first
            {
                multiplier = rectW / propertyManager.VisualPartWidth;
            }

            // Same percent conversion as fit to screen. The example gives 100 * (1.333 * 1440 *
            // 16/9) / (1920 * 4/3) ≈ 133.3, which crops the top and bottom.
            if (visualPartARratio < timelineARatio)
            {
                result = 100 * ((multiplier * propertyManager.VisualPartWidth * timelineARatio) / (propertyManager.TimelineResolutionWidth * visualPartARratio));
            }
            else
            {
                result = 100 * (multiplier * propertyManager.VisualPartWidth / propertyManager.TimelineResolutionWidth);
            }

            if (result > 0)
            {
                scaleH = result;
                scaleV = result;
            }
            return new PresetValue() { ScaleHorizontal = scaleH, ScaleVertical = scaleV, Rotation = rotaitonValue.Value };
        }

        /// <summary>
        /// Computes the scale that shows the visual part at its native size relative to the
        /// timeline, with no rotation term; each intermediate size is truncated to an int.
        /// </summary>
        PresetValue CalcOriginalSizeValues()
        {
            double scaleH = ((FXPropertyScale)this.model).Horizontal;
            double scaleV = ((FXPropertyScale)this.model).Vertical;

            PropertyManager propertyManager = this.FindParent<PropertyManager>();

            double result;
            // The visual part height multiplied by the timeline's aspect ratio value. With 720 and
            // 1.5 this is 1080.
            int presentHeight = (int)(propertyManager.VisualPartHeight * propertyManager.TimelineAspectRatioValue);
            if (presentHeight >= (propertyManager.VisualPartAspectRatioValue * propertyManager.VisualPartHeight))
            {
                // A visual part whose own aspect ratio is not wider than the timeline's is scaled
                // by height. With a 1080-high timeline: 1080 * 1.5 = 1620, so the result is 100 *
                // 1080 / 1620 ≈ 66.7.
                int timelineMOHeight = (int)(propertyManager.TimelineResolutionHeight * propertyManager.TimelineAspectRatioValue);
                result = 100 * ((double)presentHeight / (double)timelineMOHeight);
            }
            else
            {
                // A visual part wider than the timeline is scaled by width; both widths are
                // divided by the same aspect ratio before truncation, so the result is about 100 *
                // VisualPartWidth / TimelineResolutionWidth.
                int clipMOWidth = (int)((double)propertyManager.VisualPartWidth / propertyManager.TimelineAspectRatioValue);
                int timelineMOWidth = (int)((double)propertyManager.TimelineResolutionWidth / propertyManager.TimelineAspectRatioValue);
                result = 100 * ((double)clipMOWidth / (double)timelineMOWidth);
            }

            // As in the other calculations, a non-positive result leaves the current model scale
            // in the preset.
            if (result > 0)
            {
                scaleH = result;
                scaleV = result;
            }

            RotationDoublePropertyViewModel rotaitonValue = (RotationDoublePropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Rotation);
            return new PresetValue() { ScaleHorizontal = scaleH, ScaleVertical = scaleV, Rotation = rotaitonValue.Value };
        }

        /// <summary>
        /// Centres anchor and position, then writes both scales and the template index straight to
        /// the model in model units. This skips the UI-unit setters and their conversions. An undo
        /// entry is opened only when canUndo is true and no black-bar removal entry is already
        /// open.
        /// </summary>
        void SetScaleAndPosition(double horizontal, double vertical, int presetIndex, bool canUndo = true)
        {
            //get the value of Anchorpoint and Position
            AnchorPointPositionPropertyViewModel anchorPointPropery = (AnchorPointPositionPropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.AnchorPoint);
            PositionPositionPropertyViewModel positionPropery = (PositionPositionPropertyViewModel)this.FindParent<PropertyManager>().GetBaseProperty(EffectType.Position);
            PropertyManager propertyManager = this.FindParent<PropertyManager>();

            // The non-short-circuit & evaluates both operands, but on booleans the result is the
            // same as &&.
            if (!PropertyManager.IsStartingRidBlackBarsOnHistory & canUndo)
            {
                History.Start("Set AnchorPoint, Position And Scale", this.GetEffectPropertiesChangedAction(), true);
            }
            // Called even when no history entry is opened here, for example from
            // ReapplyFitToScreenTemplate and UpdateDataFromRotation.
            NotifyStartPropertyChange();
            // reset position to center to avoid the error of calculation .
            anchorPointPropery.SetAnchorPointExternal(0.5, 0.5);
            // Anchor and position are centred before the scale and template are written.
            // UpdateSelectedItemStatus only picks a non-last preset when both are centred.
            positionPropery.SetPositionExternal(0.5, 0.5);
            (this.model as FXPropertyScale).Horizontal = horizontal;
            (this.model as FXPropertyScale).Vertical = vertical;
            (this.model as FXPropertyScale).PresetTemplate = presetIndex;

            // Uses the same condition as the Start above, so a Commit is never issued without its
            // matching Start.
            if (!PropertyManager.IsStartingRidBlackBarsOnHistory & canUndo)
            {
                History.Commit();
            }
        }

        /// <summary>
        /// Converts model scale to horizontal UI scale for photo and video; other media types pass
        /// through unchanged. For example, a 1080-high 16/9 timeline and a 540-high 16/9 part turn
        /// model 100 into 100 * (1080 * 16/9) / (540 * 16/9) = 200.
        /// </summary>
        double HorizontalScaleConvertTo(double EEScale)
        {
            double scale = EEScale;

            PropertyManager propertyManager = this.FindParent<PropertyManager>();

            switch (propertyManager.VisualPartType)
            {
                case MediaType.MediaTypePhoto:
                case MediaType.MediaTypeVideo:
                    scale = EEScale
                            * (propertyManager.TimelineResolutionHeight * propertyManager.TimelineAspectRatioValue)
                            / (propertyManager.VisualPartHeight * propertyManager.VisualPartAspectRatioValue);
                    break;
                case MediaType.MediaTypeVisualEffect:
                    break;
                case MediaType.MediaTypeTitle:
                    break;
                case MediaType.MediaTypeDTTransition:
                    break;
            }

            return scale;
        }

        /// <summary>
        /// Exact inverse of HorizontalScaleConvertTo: UI 200 with the same sizes goes back to model
        /// 100. Types that are not photo or video pass through unchanged.
        /// </summary>
        double HorizontalScaleConvertBack(double UIScale)
        {
            double scale = UIScale;

            PropertyManager propertyManager = this.FindParent<PropertyManager>();

            switch (propertyManager.VisualPartType)
            {
                case MediaType.MediaTypePhoto:
                case MediaType.MediaTypeVideo:
                    scale = UIScale
                            * propertyManager.VisualPartHeight * propertyManager.VisualPartAspectRatioValue
                            / (propertyManager.TimelineResolutionHeight * propertyManager.TimelineAspectRatioValue);
                    break;
                case MediaType.MediaTypeVisualEffect:
                    break;
                case MediaType.MediaTypeTitle:
                    break;
                case MediaType.MediaTypeDTTransition:
                    break;
            }
            return scale;
        }

        /// <summary>
        /// Vertical conversion uses heights only, with no aspect ratio term: model 100 with a
        /// 1080-high timeline and a 540-high part shows as 200.
        /// </summary>
        double VerticalScaleConvertTo(double EEScale)
        {
            double scale = EEScale;

            PropertyManager propertyManager = this.FindParent<PropertyManager>();

            switch (propertyManager.VisualPartType)
            {
                case MediaType.MediaTypePhoto:
                case MediaType.MediaTypeVideo:
                    scale = EEScale * propertyManager.TimelineResolutionHeight / propertyManager.VisualPartHeight;
                    break;
                case MediaType.MediaTypeVisualEffect:
                    break;
                case MediaType.MediaTypeTitle:
                    break;
                case MediaType.MediaTypeDTTransition:
                    break;
            }
            return scale;
        }
        /// <summary>
        /// Inverse of VerticalScaleConvertTo; the factor is VisualPartHeight /
        /// TimelineResolutionHeight, and values for other media types are returned unchanged.
        /// </summary>
        double VerticalScaleConvertBack(double UIScale)
        {
            double scale = UIScale;

            PropertyManager propertyManager = this.FindParent<PropertyManager>();

            switch (propertyManager.VisualPartType)
            {
                case MediaType.MediaTypePhoto:
                case MediaType.MediaTypeVideo:
                    scale = UIScale * propertyManager.VisualPartHeight / propertyManager.TimelineResolutionHeight;
                    break;
                case MediaType.MediaTypeVisualEffect:
                    break;
                case MediaType.MediaTypeTitle:
                    break;
                case MediaType.MediaTypeDTTransition:
                    break;
            }

            return scale;
        }

        /// <summary>
        /// Raises change notifications for the four converted horizontal values, because their UI
        /// units depend on the timeline and visual part sizes even when the model did not change.
        /// </summary>
        void NotifyHorizontalReleventProperties()
        {
            this.OnPropertyChanged("DefaultHorizontal");
            this.OnPropertyChanged("Horizontal");
            this.OnPropertyChanged("MaxHorizontal");
            this.OnPropertyChanged("MinHorizontal");
        }
        /// <summary>
        /// Vertical counterpart; it is raised only for height changes in OnTimelineFormatChanged,
        /// since the vertical factor uses heights alone.
        /// </summary>
        void NotifyVerticalReleventProperties()
        {
            this.OnPropertyChanged("DefaultVertical");
            this.OnPropertyChanged("Vertical");
            this.OnPropertyChanged("MaxVertical");
            this.OnPropertyChanged("MinVertical");
        }
        #endregion
    }
}
