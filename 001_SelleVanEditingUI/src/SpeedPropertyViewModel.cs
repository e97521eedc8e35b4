/*
 * Backs the property panel of a speed effect, binding its speed value, fill and linked-audio modes
 * and smooth-motion flag to the panel's controls. Speed can be set three ways: as a value, as a
 * target duration, or through a log-scale slider. All three go through SetAdjustedSpeedValue,
 * which clamps the speed against a lower bound that GetRealSpeedValueMin works out from the fill
 * mode, the gap to the next item and any Picture-in-Picture item in reach. Each edit pauses
 * playback, wraps the model change in one History step, and publishes Start and End
 * PropertyValueChangeEvents around it. During a drag of the value editor or slider thumb,
 * isPartOfAction is set so that the per-tick setter calls share the drag's single step. Change
 * notifications from the model are turned back into this view model's notifications, with handlers
 * attached at construction, reattached on UI load and removed on unload.
 */
namespace SelleVan.EditingUI
{
    using SelleVan.EditingUI;
    using SelleVan.Common;
    using SelleVan.Editing;
    using Track = SelleVan.Editing.Track;
    using SelleVan.NVResources;
    using SelleVan.Utilities.UndoRedo;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Windows.Input;
    using System.Linq;

    /// <summary>
    /// Works on fixed property slots of the effect. Slot 0 is the speed as an FXPropertyDouble with
    /// Min and Max, slot 1 is an FXPropertySpeed holding the fill mode, linked-audio behavior and
    /// auto-fill flag, and slot 2 is the smooth-motion FXPropertyBool.
    /// </summary>
    public sealed class SpeedPropertyViewModel : PropertyBaseViewModel
    {
        EffectItemViewModel effectItem;
        /// <summary>
        /// Panel-side auto-fill flag. The model's IsAutoFillGap gets this value only while a speed
        /// edit is open and is set back to false after the commit.
        /// </summary>
        bool _autoFillGap;
        /// <summary>
        /// Cached copy of slot 2; only the IsSmoothMotion setter updates it after construction.
        /// </summary>
        bool _smoothMotion;
        /// <summary>
        /// Display strings whose list order defines the indices used by FillModeIndex and
        /// LinkedAudioIndex; built lazily by FillModeItems and LinkedAudioItems.
        /// </summary>
        List<string> _fillModeItems;
        List<string> _linkedAudioItems;
        /// <summary>
        /// Maps each enum value to the display string used to find its index, so these strings must
        /// equal those in the item lists.
        /// </summary>
        Dictionary<TrackOperateMode, string> fillModeMap;
        Dictionary<LinkedAudioBehavior, string> linkedAudioMap;

        /// <summary>
        /// The slider works on log10 of the speed, so -1 to 1 spans speeds 0.1 to 10.
        /// </summary>
        const double SLIDER_MIN_VALUE = -1.0;
        const double SLIDER_MAX_VALUE = 1.0;

        public SpeedPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)
        {
            this.effectItem = effectItem;
            
            // The maps must exist before any index getter runs, since those getters look values up
            // in them.
            InitUIData();

            // OnDataTypeUILoaded removes and re-adds these three handlers, so a load after
            // construction still leaves one subscription of each.
            ContainerItem.PropertyChanged += containerItem_PropertyChanged;
            effectItem.EffectProperty.Properties[0].PropertyChanged += PropertySpeedViewModel_PropertyChanged;
            effectItem.EffectProperty.Properties[1].PropertyChanged += PropertyModeViewModel_PropertyChanged;

            //reverting to default settings at the point of property palette open & close every time
            ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = false;

            // Read once here; after this the cache follows only the IsSmoothMotion setter.
            _smoothMotion = ((FXPropertyBool)effectItem.EffectProperty.Properties[2]).Value;
        }

        #region Private Properties

        /// <summary>
        /// Looked up anew through FindParent on each access rather than stored.
        /// </summary>
        private VisualItem ContainerItem
        {
            get
            {
                return effectItem.DataModel.FindParent<VisualItem>();
            }
        }

        #endregion Private Properties

        #region Public Properties

        public double TimelineFrameRate
        {
            get { return FindParent<PropertyManager>().TimelineFrameRate; }
        }

        /// <summary>
        /// The model write sits between History.Start and Commit so it belongs to that undo step,
        /// and the notification is raised only after the commit.
        /// </summary>
        public bool IsSmoothMotion
        {
            get
            {
                return _smoothMotion;
            }
            set
            {
                if (_smoothMotion != value)
                {
                    EditingViewSolution.PreivewView.MainPlayback.Pause();
                    History.Start("IsSmoothMotion", new ActionUndoUnit(EditingViewSolution.OnSpeedPropertiesChanged), true);

                    NotifyStartPropertyChange();
                    ((FXPropertyBool)effectItem.EffectProperty.Properties[2]).Value = value;
                    _smoothMotion = value;
                    History.Commit();
                    OnPropertyChanged("IsSmoothMotion");
                }
            }
        }

        /// <summary>
        /// True only while speed is below 1, i.e. only for slowed-down clips.
        /// </summary>
        public bool IsSmoothMotionEnabled
        {
            get
            {
                return !(SpeedValue >= 1);
            }
        }

        /// <summary>
        /// The model's IsAutoFillGap is set to the new value and left there after the commit,
        /// unlike the speed setters, which reset it to false.
        /// </summary>
        public bool AutoFillGap
        {
            get
            {
                return _autoFillGap;
            }
            set
            {
                if (AutoFillGap != value)
                {
                    EditingViewSolution.PreivewView.MainPlayback.Pause();
                    History.Start("AutoFillGap", new ActionUndoUnit(EditingViewSolution.OnSpeedPropertiesChanged), true);

                    NotifyStartPropertyChange();

                    //extend maxmize and minimum output duration, by applying min. allowable speed value
                    if (value)
                    {
                        ((FXPropertyDouble)effectItem.EffectProperty.Properties[0]).Value = GetRealSpeedValueMin();                        
                    }

                    ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = value;
                    // Updated only after the speed write. With the old false value,
                    // GetRealSpeedValueMin in UseGapsToFill mode returns the gap-limited bound, so
                    // turning auto-fill on slows the clip just enough to fill the gap. For
                    // example, with duration 1000, speed 1, Min 0.25 and the next item starting
                    // 1500 later, speed becomes 1000/1500 ≈ 0.667.
                    _autoFillGap = value;
                    History.Commit();
                    OnPropertyChanged("AutoFillGap");
                }
            }
        }

        /// <summary>
        /// True only when the fill mode is UseGapsToFill.
        /// </summary>
        public bool AutoFillGapVisibility
        {
            get
            {
                if (((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).FillMode == TrackOperateMode.UseGapsToFill)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True only when the clip sits on a track and has a next item there, since there is
        /// nothing to fill otherwise.
        /// </summary>
        public bool IsAutoFillGapEnabled
        {
            get
            {
                Track track = effectItem.DataModel.FindParent<Track>();

                if (track != null)
                {
                    VisualItem containerItem = effectItem.DataModel.FindParent<VisualItem>();

                    if (containerItem != null)
                    {
                        VisualItem nextItem =  track.GetNextItem(containerItem);
                        
                        if (nextItem != null)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Shortest output, at the top speed: DurationValue times SpeedValue is the length at speed
        /// 1. For example, 1000 × 2 / 4 = 500, and the cast truncates any fraction.
        /// </summary>
        public Int64 DurationMin
        {
            get
            {
                return (Int64)(this.DurationValue * this.SpeedValue / SpeedValueMax);
            }
        }

        /// <summary>
        /// Uses the property's raw Min, not the mode-dependent bound from GetRealSpeedValueMin. For
        /// example, 1000 × 1 / 0.25 = 4000.
        /// </summary>
        public Int64 DurationMax
        {
            get
            {
                return (Int64)(this.DurationValue * this.SpeedValue / ((FXPropertyDouble)(this.effectItem.EffectProperty.Properties[0])).Min);
            }
        }

        /// <summary>
        /// Reads the container's current length each time; writing it is turned into a speed
        /// change.
        /// </summary>
        public Int64 DurationValue
        {
            get
            {               
                return ContainerItem.Duration;
            }
            set
            {
                if (this.DurationValue != value)
                {
                    // When isPartOfAction is set, a drag handler already opened the History step
                    // and the Start event, so this call only changes the value.
                    if (!isPartOfAction)
                    {
                        EditingViewSolution.PreivewView.MainPlayback.Pause();

                        History.Start("DurationValue", new ActionUndoUnit(EditingViewSolution.OnSpeedPropertiesChanged), true);
                        EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.Start, effectItem.DataModel, 0));
                        ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = AutoFillGap;

                        NotifyStartPropertyChange();
                    }

                    // Speed scales inversely with duration. For example, at duration 1000 and
                    // speed 1, asking for 2000 gives 1000 × 1 / 2000 = 0.5 before clamping.
                    SetAdjustedSpeedValue(DurationValue * SpeedValue / value);

                    if (!isPartOfAction)
                    {
                        ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = false;
                        EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.End, effectItem.DataModel, 0));
                        History.Commit();
                    }
                }
            }
        }

        public double SpeedValueMin
        {
            get
            {
                return ((FXPropertyDouble)this.effectItem.EffectProperty.Properties[0]).Min;
            }
        }

        public double SpeedValueMax
        {
            get
            {
                return ((FXPropertyDouble)this.effectItem.EffectProperty.Properties[0]).Max;
            }
        }

        /// <summary>
        /// Same Start, adjust, End and Commit sequence as DurationValue. AutoFillGap is pushed into
        /// the model before the adjustment and cleared after it.
        /// </summary>
        public double SpeedValue
        {
            get
            {
                return ((FXPropertyDouble)this.effectItem.EffectProperty.Properties[0]).Value;
            }
            set
            {
                if (this.SpeedValue != value)
                {
                    if (!isPartOfAction)
                    {
                        EditingViewSolution.PreivewView.MainPlayback.Pause();

                        History.Start("SpeedValue", new ActionUndoUnit(EditingViewSolution.OnSpeedPropertiesChanged), true);
                        EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.Start, effectItem.DataModel, 0));
                        ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = AutoFillGap;

                        NotifyStartPropertyChange();
                    }

                    // With auto-fill on, GetRealSpeedValueMin skips the gap limit, so slower
                    // speeds are accepted.
                    SetAdjustedSpeedValue(value);

                    if (!isPartOfAction)
                    {
                        ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = false;
                        EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.End, effectItem.DataModel, 0));
                        History.Commit();
                    }
                }
            }
        }

        public double SliderValueMin
        {
            get
            {
                return SLIDER_MIN_VALUE;
            }
        }

        public double SliderValueMax
        {
            get
            {
                return SLIDER_MAX_VALUE;
            }
        }

        /// <summary>
        /// Reports log10 of the speed: speed 1 reads as 0 and speed 10 as 1.
        /// </summary>
        public double SliderValue
        {
            get
            {
                return Math.Log10(((FXPropertyDouble)this.effectItem.EffectProperty.Properties[0]).Value);
            }
            set
            {
                if (this.SliderValue != value)
                {
                    if (!isPartOfAction)
                    {
                        EditingViewSolution.PreivewView.MainPlayback.Pause();
                        History.Start("SliderValue", new ActionUndoUnit(EditingViewSolution.OnSpeedPropertiesChanged), true);
                        EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.Start, effectItem.DataModel, 0));
                        ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = AutoFillGap;
                        NotifyStartPropertyChange();
                    }

                    // Converts back from the log scale, so slider 0.5 asks for about 3.16, which
                    // is then clamped.
                    SetAdjustedSpeedValue(Math.Pow(10, value));

                    if (!isPartOfAction)
                    {
                        ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = false;
                        EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.End, effectItem.DataModel, 0));
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Maps the model's fill mode to its position in FillModeItems (UseGapsToFill 0, Shift 1,
        /// OverWrite 2), or -1 for a mode missing from the map. Needs _fillModeItems built by
        /// FillModeItems first.
        /// </summary>
        public int FillModeIndex
        {
            get
            {
                TrackOperateMode rawValue = ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).FillMode;

                if (fillModeMap.ContainsKey(rawValue))
                {
                    return _fillModeItems.IndexOf(fillModeMap[rawValue]);
                }

                return -1;
            }
            set
            {
                // value must be a valid index into _fillModeItems, since it is used there
                // directly.
                if (this.FillModeIndex != value)
                {
                    EditingViewSolution.PreivewView.MainPlayback.Pause();
                    History.Start("FillModeIndex");

                    // Finds the enum key whose display string matches the chosen item, because the
                    // map only runs from enum to string.
                    foreach (KeyValuePair<TrackOperateMode, string> pair in fillModeMap)
                    {
                        if (pair.Value == _fillModeItems[value])
                        {
                            ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).FillMode = pair.Key;

                            // Also stores the chosen mode in EditingSolution.Configuration.Effect
                            // next to the model write.
                            EditingSolution.Configuration.Effect.TrackOperateMode = pair.Key;
                        }
                    }

                    OnPropertyChanged("FillModeIndex");

                    History.Commit();
                }
            }
        }

        public List<string> FillModeItems
        {
            get
            {
                if (this._fillModeItems == null)
                {
                    this._fillModeItems = new List<string>() {  Strings.PropertyPaletteSpeedFillModeUseGapItemPropertyName, 
                                                                Strings.PropertyPaletteSpeedFillModeShiftItemPropertyName, 
                                                                Strings.PropertyPaletteSpeedFillModeOverWriteItemPropertyName };
                }

                return this._fillModeItems;
            }
        }

        /// <summary>
        /// Same string-based lookup as FillModeIndex: UnlinkAndDelete is 0 and UnlinkAndMute is 1.
        /// </summary>
        public int LinkedAudioIndex
        {
            get
            {
                LinkedAudioBehavior rawValue = ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).LinkedAudioBehavior;

                if (linkedAudioMap.ContainsKey(rawValue))
                {
                    return _linkedAudioItems.IndexOf(linkedAudioMap[rawValue]);
                }

                return -1;
            }
            set
            {
                // Mirrors the FillModeIndex setter. The chosen behavior goes to both the model and
                // EditingSolution.Configuration.Effect.
                if (this.LinkedAudioIndex != value)
                {
                    EditingViewSolution.PreivewView.MainPlayback.Pause();
                    History.Start("LinkedAudioIndex");

                    foreach (KeyValuePair<LinkedAudioBehavior, string> pair in linkedAudioMap)
                    {
                        if (pair.Value == _linkedAudioItems[value])
                        {
                            ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).LinkedAudioBehavior = pair.Key;
                            EditingSolution.Configuration.Effect.LinkedAudioBehavior = pair.Key;
                        }
                    }

                    OnPropertyChanged("LinkedAudioIndex");
                    History.Commit();
                }
            }
        }

        public List<string> LinkedAudioItems
        {
            get
            {
                if (this._linkedAudioItems == null)
                {
                    this._linkedAudioItems = new List<string>() {   Strings.PropertyPaletteSpeedLinkedAudioUnlinkAndDeleteItemPropertyName,
                                                                    Strings.PropertyPaletteSpeedLinkedAudioUnlinkAndMuteItemPropertyName};
                }

                return this._linkedAudioItems;
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Fills the enum-to-string maps. Their strings are the same resource entries that
        /// FillModeItems and LinkedAudioItems list.
        /// </summary>
        private void InitUIData()
        {
            fillModeMap = new Dictionary<TrackOperateMode, string>();
            fillModeMap.Add(TrackOperateMode.OverWrite, Strings.PropertyPaletteSpeedFillModeOverWriteItemPropertyName);
            fillModeMap.Add(TrackOperateMode.Shift, Strings.PropertyPaletteSpeedFillModeShiftItemPropertyName);
            fillModeMap.Add(TrackOperateMode.UseGapsToFill, Strings.PropertyPaletteSpeedFillModeUseGapItemPropertyName);

            linkedAudioMap = new Dictionary<LinkedAudioBehavior, string>();
            linkedAudioMap.Add(LinkedAudioBehavior.UnlinkAndDelete, Strings.PropertyPaletteSpeedLinkedAudioUnlinkAndDeleteItemPropertyName);
            linkedAudioMap.Add(LinkedAudioBehavior.UnlinkAndMute, Strings.PropertyPaletteSpeedLinkedAudioUnlinkAndMuteItemPropertyName);
        }

        /// <summary>
        /// Clamps the requested speed to the range from GetRealSpeedValueMin to SpeedValueMax.
        /// Out-of-range requests are pinned to the limit and a ValueOutOfLowerLimit or
        /// ValueOutOfUpperLimit event is published. For example, with Max 4, asking for 5 stores 4
        /// and publishes the upper-limit event.
        /// </summary>
        private void SetAdjustedSpeedValue(double input)
        {
            if (input < GetRealSpeedValueMin())
            {
                ((FXPropertyDouble)this.effectItem.EffectProperty.Properties[0]).Value = GetRealSpeedValueMin(); 
                EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.ValueOutOfLowerLimit, effectItem.DataModel, 0));
            }
            else if (input > SpeedValueMax)
            {
                ((FXPropertyDouble)this.effectItem.EffectProperty.Properties[0]).Value = SpeedValueMax; 
                EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.ValueOutOfUpperLimit, effectItem.DataModel, 0));
            }
            else
            {
                ((FXPropertyDouble) this.effectItem.EffectProperty.Properties[0]).Value = input;
            }
        }

        /// <summary>
        /// Lowest speed allowed now. When the clip may not grow past a next item (gap mode without
        /// auto-fill) or past a Picture-in-Picture item (overwrite), it returns the source length
        /// at speed 1 divided by the longest allowed output. Otherwise it returns the property's
        /// Min.
        /// </summary>
        private double GetRealSpeedValueMin()
        {
            TrackOperateMode fillMode = ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).FillMode;

            if ((fillMode == TrackOperateMode.UseGapsToFill && !AutoFillGap) 
                || (fillMode == TrackOperateMode.OverWrite && ReachPiPDuringOverwrite()))
            {
                double duration = DurationValue * SpeedValue;
                // The longest output is the smaller of the span at raw Min and GetMaxDuration, so
                // the bound never falls below Min.
                double newDuration = Math.Min(DurationValue * SpeedValue / ((FXPropertyDouble)this.effectItem.EffectProperty.Properties[0]).Min, GetMaxDuration());
                return duration / newDuration;
            }

            return ((FXPropertyDouble)this.effectItem.EffectProperty.Properties[0]).Min;
        }

        /// <summary>
        /// Walks the items after the clip and reports whether any Picture-in-Picture item starts
        /// before the clip would end at the slowest speed.
        /// </summary>
        private bool ReachPiPDuringOverwrite()
        {
            Track track = effectItem.DataModel.FindParent<Track>();

            if (track != null)
            {
                VisualItem containerItem = effectItem.DataModel.FindParent<VisualItem>();
                // Span at the slowest speed. For example, duration 1000 at speed 1 with Min 0.25
                // needs 4000.
                Int64 nextItemTimeRequired = (Int64)(containerItem.Duration * SpeedValue / SpeedValueMin);

                if (containerItem != null)
                {
                    VisualItem nextItem = track.GetNextItem(containerItem);

                    while (nextItem != null)
                    {
                        // Once an item starts past that span, the walk stops with false.
                        if (nextItem.GroupType == ItemGroupType.Picture_in_Picture && nextItem.StartTime < containerItem.StartTime + nextItemTimeRequired)
                        {
                            return true;
                        }
                        else if (nextItem.StartTime > containerItem.StartTime + nextItemTimeRequired)
                        {
                            break;
                        }

                        // The `as` cast turns a next item that is not a SourceItem into null,
                        // which ends the walk.
                        nextItem = track.GetNextItem(nextItem) as SourceItem;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Longest output span for the clip under the current fill mode. In gap mode without
        /// auto-fill, that is the distance to the next item's start. In overwrite mode, it is the
        /// distance to the first Picture-in-Picture item in reach.
        /// </summary>
        private Int64 GetMaxDuration()
        {
            Track track = effectItem.DataModel.FindParent<Track>();
            VisualItem containerItem = effectItem.DataModel.FindParent<VisualItem>();
            TrackOperateMode fillMode = ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).FillMode;
            VisualItem nextItem = track.GetNextItem(containerItem);
            Int64 nextItemTimeRequired = (Int64)(containerItem.Duration * SpeedValue / SpeedValueMin);

            if (fillMode == TrackOperateMode.UseGapsToFill && !AutoFillGap)
            {
                if (nextItem != null)
                {
                    //limited to gap value & based on speed value                
                    return ( nextItem.StartTime - containerItem.StartTime );
                }
            }
            else if (fillMode == TrackOperateMode.OverWrite)
            {
                while (nextItem != null)
                {
                    if (nextItem.GroupType == ItemGroupType.Picture_in_Picture && nextItem.StartTime < containerItem.StartTime + nextItemTimeRequired)
                    {
                        return (nextItem.StartTime - containerItem.StartTime);
                    }
                    else if (nextItem.StartTime > containerItem.StartTime + nextItemTimeRequired)
                    {
                        break;
                    }

                    nextItem = track.GetNextItem(nextItem) as SourceItem;
                }
            }

            // Reached in Shift mode, with auto-fill on, with no next item in gap mode, or when no
            // Picture-in-Picture item is in reach. The clip may then take its full span at the
            // slowest speed.
            return nextItemTimeRequired;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hooks the value editor's drag events and the slider thumb so that a whole drag forms one
        /// undo step.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
            FrameworkElement element = (FrameworkElement)sender;
            ValueEditor speedValueEditor = element.FindName("SpeedValueEditor") as ValueEditor;

            if (speedValueEditor != null)
            {
                speedValueEditor.PreValueEdit += OnPreValueEdit;
                speedValueEditor.ValueDragStarted += OnSpeedValueEditorValueDragStarted;
                speedValueEditor.ValueDragCompleted += OnSpeedValueEditorValueDragCompleted;
            }

            FrameworkElement speedValueSlider = element.FindName("SpeedValueSlider") as FrameworkElement;

            Thumb speedValueSliderThumb = null;

            if (speedValueSlider != null)
            {
                // Searched from the root element, and only when a SpeedValueSlider was found.
                speedValueSliderThumb = FrameworkElementExtension.FindChildByName(element, "sliderThumb") as Thumb;
            }

            if (speedValueSliderThumb != null)
            {
                speedValueSliderThumb.DragStarted += speedValueSliderThumb_DragStarted;
                speedValueSliderThumb.DragCompleted += speedValueSliderThumb_DragCompleted;
            }

            // Removing before adding means there is one subscription of each handler, whether or
            // not the constructor's were still attached, since removing an absent handler does
            // nothing.
            ContainerItem.PropertyChanged -= containerItem_PropertyChanged;
            effectItem.EffectProperty.Properties[0].PropertyChanged -= PropertySpeedViewModel_PropertyChanged;
            effectItem.EffectProperty.Properties[1].PropertyChanged -= PropertyModeViewModel_PropertyChanged;
            ContainerItem.PropertyChanged += containerItem_PropertyChanged;
            effectItem.EffectProperty.Properties[0].PropertyChanged += PropertySpeedViewModel_PropertyChanged;
            effectItem.EffectProperty.Properties[1].PropertyChanged += PropertyModeViewModel_PropertyChanged;
        }

        /// <summary>
        /// Undoes every subscription made in OnDataTypeUILoaded.
        /// </summary>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            FrameworkElement element = (FrameworkElement)sender;

            ValueEditor speedValueEditor = element.FindName("SpeedValueEditor") as ValueEditor;

            if (speedValueEditor != null)
            {
                speedValueEditor.PreValueEdit -= OnPreValueEdit;
                speedValueEditor.ValueDragStarted -= OnSpeedValueEditorValueDragStarted;
                speedValueEditor.ValueDragCompleted -= OnSpeedValueEditorValueDragCompleted;
            }

            FrameworkElement speedValueSlider = element.FindName("SpeedValueSlider") as FrameworkElement;

            Thumb speedValueSliderThumb = null;

            if (speedValueSlider != null)
            {
                speedValueSliderThumb = FrameworkElementExtension.FindChildByName(element, "sliderThumb") as Thumb;
            }

            if (speedValueSliderThumb != null)
            {
                speedValueSliderThumb.DragStarted -= speedValueSliderThumb_DragStarted;
                speedValueSliderThumb.DragCompleted -= speedValueSliderThumb_DragCompleted;
            }

            // These handlers were added in the constructor and on load, and are removed here, when
            // the panel's UI unloads.
            ContainerItem.PropertyChanged -= containerItem_PropertyChanged;
            effectItem.EffectProperty.Properties[0].PropertyChanged -= PropertySpeedViewModel_PropertyChanged;
            effectItem.EffectProperty.Properties[1].PropertyChanged -= PropertyModeViewModel_PropertyChanged;
        }

        /// <summary>
        /// A new container length changes all three duration values shown.
        /// </summary>
        private void containerItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Duration")
            {
                OnPropertyChanged("DurationMin");
                OnPropertyChanged("DurationMax");
                OnPropertyChanged("DurationValue");
            }
        }

        /// <summary>
        /// Opens the one History step and Start event that every value change during the drag
        /// shares.
        /// </summary>
        private void OnSpeedValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            // Set first, so the setters called while dragging skip their own Start and Commit.
            isPartOfAction = true;
            EditingViewSolution.PreivewView.MainPlayback.Pause();

            History.Start("SpeedValue", new ActionUndoUnit(EditingViewSolution.OnSpeedPropertiesChanged), true);
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.Start, effectItem.DataModel, 0));
            ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = AutoFillGap;
            NotifyStartPropertyChange();
        }

        private void OnSpeedValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = false;
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.End, effectItem.DataModel, 0));
            History.Commit();

            // Cleared only after the commit, so no setter call can open a separate step in
            // between.
            isPartOfAction = false;
        }

        /// <summary>
        /// Same transaction opening as OnSpeedValueEditorValueDragStarted, for the slider thumb.
        /// </summary>
        private void speedValueSliderThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            isPartOfAction = true;
            EditingViewSolution.PreivewView.MainPlayback.Pause();

            History.Start("SpeedValue", new ActionUndoUnit(EditingViewSolution.OnSpeedPropertiesChanged), true);
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.Start, effectItem.DataModel, 0));
            ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = AutoFillGap;
            NotifyStartPropertyChange();
        }

        private void speedValueSliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ((FXPropertySpeed)this.effectItem.EffectProperty.Properties[1]).IsAutoFillGap = false;
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.End, effectItem.DataModel, 0));
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// A new speed value refreshes everything derived from it, including the log-scale slider
        /// position and the smooth-motion enable state.
        /// </summary>
        private void PropertySpeedViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    {
                        OnPropertyChanged("IsSmoothMotionEnabled");
                        OnPropertyChanged("DurationValue");
                        OnPropertyChanged("SpeedValue");
                        OnPropertyChanged("SliderValue");
                        break;
                    }
            }
        }

        private void PropertyModeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "FillMode":
                    {
                        OnPropertyChanged("FillModeIndex");
                        OnPropertyChanged("AutoFillGapVisibility");

                        // Goes through the setter, which does nothing when auto-fill is already
                        // off and otherwise opens and commits its own History step.
                        AutoFillGap = false;
                        break;
                    }

                case "LinkedAudioBehavior":
                    {
                        OnPropertyChanged("LinkedAudioIndex");
                        break;
                    }
            }
        }
    }
}
