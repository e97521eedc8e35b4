/*
 * View model for the scale effect that offers three preset scales (fit to screen, scale and fit,
 * original size), computed from the visual part and the timeline resolution, and keeps the
 * selected preset index in step with the scale values. ResetPresetValues fills presetValues in
 * header order. Choosing an index through PresetValueIndex writes the scale, centers pan and
 * position, and records undo history. Changes to the scale property flow back through
 * UpdateSelectedItemStatusFromData, which selects a matching preset or appends a Custom header.
 * The isFromData flag keeps these two directions apart, so showing a value read from the data does
 * not write it back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SelleVan.Common;
using SelleVan.Editing;
using NrvNS = SelleVan.NVResources.Strings;
using System.Windows;

namespace SelleVan.EditingUI
{
    public class ScaleBasicEffectEditorItemViewModel : BasicEffectEditorItemViewModel
    {
        private FXPropertyScale scale;
        /// <summary>
        /// Parallel to the first three headers: index 0 is fit to screen, 1 is scale and fit, and 2
        /// is original size. It stays empty until ResetPresetValues succeeds, and every lookup
        /// checks the count first.
        /// </summary>
        internal IList<PresetValue> presetValues = new List<PresetValue>();
        /// <summary>
        /// Holds one more entry than presetValues only while the current scale matches no preset;
        /// that extra Custom header is added and removed by the selection update.
        /// </summary>
        private ObservableCollection<string> _presetItemHeaders = new ObservableCollection<string>() {NrvNS.PropertyPaletteFitToScreenItemHeader, NrvNS.PropertyPaletteScaleAndFitItemHeader,
            NrvNS.PropertyPaletteOriginalSizeItemHeader};
        /// <summary>
        /// Set during an easy-mode format change, so selections caused by the reset are not stored
        /// as the timeline's scale selection.
        /// </summary>
        private bool suppressRememberDefaultScale;

        public ScaleBasicEffectEditorItemViewModel(EffectEditorViewModel parent, EffectItem item, bool isShowApplyAll)
            : base(parent, item, isShowApplyAll)
        {
            // Assumes the effect's first property is an FXPropertyScale; the cast throws
            // otherwise.
            scale = (FXPropertyScale)DataModel.EffectProperty.Properties[0];
            // Stays subscribed until Dispose; until then, every change to the scale values
            // reselects the preset.
            scale.PropertyChanged += ScaleBasicEffectEditorItemViewModel_PropertyChanged;
        }

        private const double NORMAL_HORIZONTAL = 100.0;
        private const double NORMAL_VERTICAL = 100.0;
        #region Property

        public ObservableCollection<string> PresetItemHeaders
        {
            get { return _presetItemHeaders; }
        }

        public int PresetValueIndex
        {
            get { return (int)GetValue(PresetValueIndexProperty); }
            set { SetValue(PresetValueIndexProperty, value); }
        }

        // Using a DependencyProperty as the backing store for PresetValueIndex.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty PresetValueIndexProperty =
            DependencyProperty.Register("PresetValueIndex", typeof(int), typeof(ScaleBasicEffectEditorItemViewModel), new UIPropertyMetadata(0, OnPresetValueIndexChanged));

        /// <summary>
        /// Runs on every change of PresetValueIndex, including changes made in code. With
        /// isFromData set, the change only reflects the data and is not written back; otherwise
        /// UpdateData applies the chosen preset.
        /// </summary>
        public static void OnPresetValueIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewmodel = (ScaleBasicEffectEditorItemViewModel)d;
            if (!viewmodel.isFromData)
            {
                viewmodel.UpdateData((int)e.NewValue);
            }
        }

        public override void OnEasyModeFormatChanged(string formatName)
        {
            base.OnEasyModeFormatChanged(formatName);
            // The flag is cleared in finally, so an exception while recomputing cannot leave later
            // user selections unremembered.
            this.suppressRememberDefaultScale = true;
            try
            {
                this.ResetPresetValues();

                this.UpdateSelectedItemStatus();
            }
            finally
            {
                this.suppressRememberDefaultScale = false;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Setting PresetValueIndex inside this wrapper shows the matching entry without applying
        /// the preset back onto the scale.
        /// </summary>
        internal void UpdateSelectedItemStatusFromData()
        {
            isFromData = true;
            this.UpdateSelectedItemStatus();
            isFromData = false;
        }

        /// <summary>
        /// When a parent exists and any of its four dimensions is zero or negative, the old presets
        /// are kept, because the calculations divide by these values. Otherwise the list is rebuilt
        /// in the fixed order that matches the headers.
        /// </summary>
        internal void ResetPresetValues()
        {
            if (_parent != null)
            {
                if (_parent.EasyModeResolutionWidth <= 0d || _parent.EasyModeResolutionHeight <= 0d || _parent.VisualPartWidth <= 0d || _parent.VisualPartHeight <= 0d)
                {
                    return;
                }
            }
            presetValues.Clear();
            presetValues.Add(CalcFitToScreenValues());
            presetValues.Add(CalcScaleAndFitValues());
            presetValues.Add(CalcOriginalSizeValues());
        }

        /// <summary>
        /// For a host whose black-bar filler is visible, the stored template is accepted if the
        /// host's scale for it is positive and matches the current horizontal scale. That index is
        /// then selected without checking pan and position. The template is used as a
        /// DefaultScaleType, so preset indices and that type's values share one numbering.
        /// </summary>
        private bool TrySelectTemplateOfBlackBarRemovedItem()
        {
            var hostItem = this.HostSourceItem;
            if (hostItem == null || !hostItem.IsBlackBarFillerVisible)
            {
                return false;
            }

            var template = scale.PresetTemplate;
            if (template < 0 || template >= this.presetValues.Count)
            {
                return false;
            }

            var scaleValue = hostItem.GetScalePresetValue((DefaultScaleType)template, EditingViewSolution.Current.Setting);
            if (scaleValue <= 0 || !DoubleUtilities.AreClose(scaleValue, this.scale.Horizontal))
            {
                return false;
            }

            // Drops the Custom header, since a real preset is about to be selected.
            if (_presetItemHeaders.Count > presetValues.Count)
            {
                _presetItemHeaders.RemoveAt(presetValues.Count);
            }
            // Saves and restores the previous flag rather than clearing it, because this method is
            // also reached from UpdateSelectedItemStatusFromData, where the flag is already true.
            bool oldIsFromData = this.isFromData;
            this.isFromData = true;
            try
            {
                this.PresetValueIndex = template;
            }
            finally
            {
                this.isFromData = oldIsFromData;
            }
            return true;
        }

        /// <summary>
        /// Tries presets in GetPresetMatchOrder order and acts on the first whose horizontal and
        /// vertical scales both match. Original size, the last preset, matches on scale alone. The
        /// other presets also need pan and position at the center (0.5, 0.5), or Custom is chosen.
        /// Rotation is stored in value but not compared.
        /// </summary>
        private void UpdateSelectedItemStatus()
        {
            if (presetValues.Count == 0)
            {
                return;
            }

            if (TrySelectTemplateOfBlackBarRemovedItem())
            {
                return;
            }

            // These casts use as, so a property of another type gives null and the later reads
            // throw.
            var rotationProperty = _parent.GetBaseEffectItem(EffectType.Rotate).EffectProperty.Properties[0] as FXPropertyDouble;
            var value = new PresetValue() { ScaleHorizontal = scale.Horizontal, ScaleVertical = scale.Vertical, Rotation = rotationProperty.Value};
            var panEffectProperty = _parent.GetBaseEffectItem(EffectType.Pan).EffectProperty.Properties[0] as FXPropertyPosition;
            var posEffectProperty = _parent.GetBaseEffectItem(EffectType.Position).EffectProperty.Properties[0] as FXPropertyPosition;

            // Example: with presets fit=120, scale-and-fit=150 and original=150, a scale of 150
            // and a stored template of 2, index 2 is tried first, so original size is selected
            // even though index 1 has the same scale.
            foreach (var index in this.GetPresetMatchOrder())
            {
                var temPV = presetValues[index];
                if (DoubleUtilities.AreClose(value.ScaleHorizontal, temPV.ScaleHorizontal) &&
                    DoubleUtilities.AreClose(value.ScaleVertical, temPV.ScaleVertical))
                {
                    if (index == presetValues.Count - 1)
                    {
                        if (_presetItemHeaders.Count > presetValues.Count)
                        {
                            _presetItemHeaders.RemoveAt(presetValues.Count);
                        }
                        PresetValueIndex = index;
                        return;
                    }
                    else if (DoubleUtilities.AreClose(panEffectProperty.ValueX, 0.5) &&
                                     DoubleUtilities.AreClose(panEffectProperty.ValueY, 0.5) &&
                                     DoubleUtilities.AreClose(posEffectProperty.ValueX, 0.5) &&
                                     DoubleUtilities.AreClose(posEffectProperty.ValueY, 0.5))
                    {
                        if (_presetItemHeaders.Count > presetValues.Count)
                        {
                            _presetItemHeaders.RemoveAt(presetValues.Count);
                        }
                        PresetValueIndex = index;
                        return;
                    }
                    else
                    {
                        // Appends Custom only once; when it already exists, the header count is
                        // one more than presetValues and the last index points at it.
                        if (_presetItemHeaders.Count == presetValues.Count)
                        {
                            _presetItemHeaders.Add(NrvNS.PropertyPaletteCustomItemHeader);
                        }
                        PresetValueIndex = _presetItemHeaders.Count - 1;
                        return;
                    }
                }

            }

            // No preset matched. For example, with three presets the headers grow to four and the
            // index becomes 3.
            if (_presetItemHeaders.Count == presetValues.Count)
            {
                _presetItemHeaders.Add(NrvNS.PropertyPaletteCustomItemHeader);
            }
            PresetValueIndex = _presetItemHeaders.Count - 1;
        }

        /// <summary>
        /// Yields every valid preset index exactly once, with the preferred one first. The
        /// preferred index is the stored template when it is in range, and otherwise the configured
        /// default scale. If that is also out of range, the indices come out in plain order 0 to
        /// n-1.
        /// </summary>
        private IEnumerable<int> GetPresetMatchOrder()
        {
            var preferred = this.scale.PresetTemplate;
            if (preferred < 0 || preferred >= this.presetValues.Count)
            {
                preferred = (int)EditingSolution.Configuration.Editing.DefaultScale;
            }

            if (preferred >= 0 && preferred < this.presetValues.Count)
            {
                yield return preferred;
            }

            for (int i = 0; i < this.presetValues.Count; i++)
            {
                if (i != preferred)
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Matches on rotation as well as both scales, and returns -1 when nothing is within
        /// tolerance.
        /// </summary>
        private int IndexOfPresetValues(PresetValue value)
        {
            for (int index = 0; index < presetValues.Count; ++index)
            {
                if (DoubleUtilities.AreClose(presetValues[index].Rotation, value.Rotation))
                {
                    if (DoubleUtilities.AreClose(presetValues[index].ScaleHorizontal, value.ScaleHorizontal))
                    {
                        if (DoubleUtilities.AreClose(presetValues[index].ScaleVertical, value.ScaleVertical))
                        {
                            return index;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Null when there is no parent or its host model is not a SourceItem, which turns off all
        /// black-bar handling.
        /// </summary>
        private SourceItem HostSourceItem
        {
            get
            {
                if (this._parent == null)
                {
                    return null;
                }

                return this._parent.HostModel as SourceItem;
            }
        }

        /// <summary>
        /// Applies only to index 1 (scale and fit) on a source with a pillar-box effect. It returns
        /// true whenever it takes over, even when the host returns a non-positive scale and nothing
        /// is set, so callers then skip the normal preset write.
        /// </summary>
        private bool TryApplyScaleAndFitOverBlackBars(int selectedIndex)
        {
            var hostItem = this.HostSourceItem;
            if (selectedIndex != 1 || hostItem == null || !hostItem.IsExistPillarBoxEffect)
            {
                return false;
            }

            var blackBarFillerScale = hostItem.RemoveBlackBarFillerForScaleAndFit(EditingViewSolution.Current.Setting);
            if (blackBarFillerScale > 0)
            {
                SetScaleAndPositionInternal(blackBarFillerScale, blackBarFillerScale, selectedIndex);
            }
            return true;
        }

        /// <summary>
        /// User-driven path. An index outside the presets does nothing; with three presets, the
        /// Custom index 3 is one example. Otherwise the preset is applied inside an undo step and,
        /// unless a format change is under way, stored as the timeline scale selection.
        /// </summary>
        private void UpdateData(int selectedIndex)
        {
            if (presetValues.Count > 0 && selectedIndex > -1 && selectedIndex < presetValues.Count)
            {
                var hostItem = this.HostSourceItem;
                if (selectedIndex == 1 && hostItem != null && hostItem.IsExistPillarBoxEffect)
                {
                    // Opens its own history entry with the timeline-changed callback, because the
                    // black-bar path writes through SetScaleAndPositionInternal, which records no
                    // history.
                    History.Start("Set AnchorPoint, Position And Scale", EditingViewSolution.OnTimelineChanged);
                    this.TryApplyScaleAndFitOverBlackBars(selectedIndex);
                    History.Commit();
                }
                else
                {
                    SetScaleAndPosition(presetValues[selectedIndex].ScaleHorizontal, presetValues[selectedIndex].ScaleVertical, selectedIndex);
                }
                if (!this.suppressRememberDefaultScale)
                {
                    EditingSolution.TimelineScaleSelection = (DefaultScaleType)selectedIndex;
                }
            }
        }

        /// <summary>
        /// Reapplies the preset without a history entry, without the black-bar path and without
        /// remembering the selection.
        /// </summary>
        public void UpdateDataFromRotation(int selectedIndex)
        {
            if (presetValues.Count > 0 && selectedIndex > -1 && selectedIndex < presetValues.Count)
            {
                SetScaleAndPosition(presetValues[selectedIndex].ScaleHorizontal, presetValues[selectedIndex].ScaleVertical, selectedIndex, false);
            }
        }

        /// <summary>
        /// Records no history and remembers no selection, so any undo step must be opened by the
        /// caller. The black-bar path is tried first.
        /// </summary>
        internal void UpdateDataInternal(int selectedIndex)
        {
            if (presetValues.Count > 0 && selectedIndex > -1 && selectedIndex < presetValues.Count)
            {
                if (this.TryApplyScaleAndFitOverBlackBars(selectedIndex))
                {
                    return;
                }
                SetScaleAndPositionInternal(presetValues[selectedIndex].ScaleHorizontal, presetValues[selectedIndex].ScaleVertical, selectedIndex);
            }
        }

        internal bool HasBlackBarsRemoved
        {
            get { return this.HostSourceItem != null && this.HostSourceItem.IsExistPillarBoxEffect; }
        }

        /// <summary>
        /// Computes the uniform scale, in percent, that fits the rotated part inside the frame.
        /// temp1 and temp2 are the width and height of the part's box after rotation, with the
        /// part's height taken as width divided by its aspect. Example, if the display ratios come
        /// out as 16/9: an unrotated 1920x1080 part in a 1280-wide frame gives temp1=1920,
        /// temp2=1080 and pvRotation=16/9. Then value2=720/1080≈0.667, and
        /// scaleValue=100*0.667*1920/1280=100.
        /// </summary>
        private PresetValue CalcFitToScreenValues()
        {
            var xPos = scale.Horizontal;
            var yPos = scale.Vertical;
            var parent = _parent;
            double value2;
            double scaleValue;
            var realPixelAspectRatio = VMDHelper.GetRealDisplayAspectRatio(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);

            var partAspectRatioValue = parent.VisualPartAspectRatioValue;

            bool visualPartHasOverScan = VMDHelper.HasOverScan(VMDResolution.FromInt((int)(parent.VisualPartWidth), (int)(parent.VisualPartHeight))
                                                             , VMDAspectRatio.FromAspectRatio(parent.VisualPartAspectRatio));
            bool timelineHasOverScan = VMDHelper.HasOverScan(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);

            // Under the over-scan condition, fit to screen reuses the scale-and-fit result, so the
            // two presets are equal.
            if (this.CheckSetValueForOverScan())
            {
                return this.CalcScaleAndFitValues();
            }

            bool sameOverScan = false;
            if (!visualPartHasOverScan && DoubleUtilities.AreClose(parent.EasyModeAspectRatioValue, parent.VisualPartAspectRatioValue)
                && !timelineHasOverScan)
            {
                sameOverScan = true;
            }
            // Unless part and timeline share the same aspect and neither has over-scan, the part's
            // aspect is replaced by its real display ratio from its resolution and aspect ratio.
            if (!sameOverScan)
            {
                partAspectRatioValue = VMDHelper.GetRealDisplayAspectRatio(VMDResolution.FromInt((int)(parent.VisualPartWidth), (int)(parent.VisualPartHeight))
                     , VMDAspectRatio.FromAspectRatio(parent.VisualPartAspectRatio));
            }
            var partWidth = parent.VisualPartWidth;

            FXPropertyDouble rotationEffectProperty = parent.GetBaseEffectItem(EffectType.Rotate).EffectProperty.Properties[0] as FXPropertyDouble;
            double radian = rotationEffectProperty.Value * Math.PI / 180;
            double temp1 = Math.Abs(Math.Cos(radian)) * parent.VisualPartWidth + Math.Abs(Math.Sin(radian)) * partWidth / partAspectRatioValue;
            double temp2 = Math.Abs(Math.Sin(radian)) * parent.VisualPartWidth + Math.Abs(Math.Cos(radian)) * partWidth / partAspectRatioValue;
            double pvRotation = temp1 / temp2;

            var tempResWidth = parent.EasyModeResolutionWidth;
            var tempResHeight = (parent.EasyModeResolutionWidth / realPixelAspectRatio);

            if (pvRotation <= realPixelAspectRatio)
            {
                value2 = (tempResHeight) / temp2;
            }
            else
            {
                value2 = tempResWidth / temp1;
            }

            // A part narrower than the frame gets the extra factor realPixelAspectRatio /
            // partAspectRatioValue; otherwise the scale is the fitted width over the frame width.
            if (partAspectRatioValue < realPixelAspectRatio)
            {
                scaleValue = 100.0 * (value2 * parent.VisualPartWidth * realPixelAspectRatio / (parent.EasyModeResolutionWidth * partAspectRatioValue));
            }
            else
            {
                scaleValue = 100.0 * (value2 * parent.VisualPartWidth / parent.EasyModeResolutionWidth);
            }

            // A non-positive or NaN result keeps the current scale values.
            if (scaleValue > 0)
            {
                xPos = yPos = scaleValue;
            }
            return new PresetValue() { ScaleHorizontal = xPos, ScaleVertical = yPos, Rotation = rotationEffectProperty.Value};
        }

        /// <summary>
        /// True only when four conditions all hold: the timeline has over-scan, the part's nominal
        /// aspect equals the timeline's, that aspect differs from the timeline's real display
        /// ratio, and the rotation value leaves no remainder modulo 2π (as with 0).
        /// </summary>
        private bool CheckSetValueForOverScan()
        {
            var parent = _parent;
            var realPixelAspectRatio = VMDHelper.GetRealDisplayAspectRatio(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);

            var partAspectRatioValue = parent.VisualPartAspectRatioValue;

            bool timelineHasOverScan = VMDHelper.HasOverScan(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);
            FXPropertyDouble rotationEffectProperty = parent.GetBaseEffectItem(EffectType.Rotate).EffectProperty.Properties[0] as FXPropertyDouble;
            if (timelineHasOverScan &&
                DoubleUtilities.AreClose(parent.VisualPartAspectRatioValue, EditingViewSolution.Current.Setting.AspectRatio.DoubleValue)
                && !DoubleUtilities.AreClose(partAspectRatioValue, realPixelAspectRatio)
                && rotationEffectProperty.Value % (2 * Math.PI) == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Computes the uniform scale at which the part covers the rotated frame; temp1 and temp2
        /// are the frame's box after rotation. Example, with real ratios equal to nominal: a
        /// 1440x1080 part (4/3) in an unrotated 1920-wide 16:9 frame gives temp1=1920 and
        /// temp2=1080. pvRotation 16/9 is not below 4/3, so value2=1920/1440≈1.333. Since 4/3 &lt;
        /// 16/9, scaleValue=100*1.333*1440*(16/9)/(1920*4/3)≈133.3.
        /// </summary>
        private PresetValue CalcScaleAndFitValues()
        {
            var xPos = scale.Horizontal;
            var yPos = scale.Vertical;
            var parent = _parent;
            double scaleValue;
            var realPixelAspectRatio = VMDHelper.GetRealDisplayAspectRatio(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);

            var partAspectRatioValue = parent.VisualPartAspectRatioValue;

            bool visualPartHasOverScan = VMDHelper.HasOverScan(VMDResolution.FromInt((int)(parent.VisualPartWidth), (int)(parent.VisualPartHeight))
                                                             , VMDAspectRatio.FromAspectRatio(parent.VisualPartAspectRatio));
            bool timelineHasOverScan = VMDHelper.HasOverScan(EditingViewSolution.Current.Setting.Resolution, EditingViewSolution.Current.Setting.AspectRatio);

            bool sameOverScan = false;
            if (!visualPartHasOverScan && DoubleUtilities.AreClose(parent.EasyModeAspectRatioValue, parent.VisualPartAspectRatioValue)
                && !timelineHasOverScan)
            {
                sameOverScan = true;
            }
            if (!sameOverScan)
            {
                partAspectRatioValue = VMDHelper.GetRealDisplayAspectRatio(VMDResolution.FromInt((int)(parent.VisualPartWidth), (int)(parent.VisualPartHeight))
                     , VMDAspectRatio.FromAspectRatio(parent.VisualPartAspectRatio));
            }
            var tempResWidth = parent.EasyModeResolutionWidth;

            var partWidth = parent.VisualPartWidth;

            FXPropertyDouble rotationEffectProperty = parent.GetBaseEffectItem(EffectType.Rotate).EffectProperty.Properties[0] as FXPropertyDouble;
            double radian = rotationEffectProperty.Value * Math.PI / 180;
            double temp1 = Math.Abs(Math.Cos(radian)) * parent.EasyModeResolutionWidth + Math.Abs(Math.Sin(radian)) * tempResWidth / realPixelAspectRatio;
            double temp2 = Math.Abs(Math.Sin(radian)) * parent.EasyModeResolutionWidth + Math.Abs(Math.Cos(radian)) * tempResWidth / realPixelAspectRatio;
            double pvRotation = temp1 / temp2;
            double value2;
            if (pvRotation < partAspectRatioValue)
            {
                value2 = (temp2 * partAspectRatioValue / partWidth);
            }
            else
            {
                value2 = (temp1 / partWidth);
            }

            if (partAspectRatioValue < realPixelAspectRatio)
            {
                scaleValue = 100.0 * (value2 * parent.VisualPartWidth * realPixelAspectRatio / (parent.EasyModeResolutionWidth * partAspectRatioValue));
            }
            else
            {
                scaleValue = 100.0 * (value2 * parent.VisualPartWidth / parent.EasyModeResolutionWidth);
            }

            if (scaleValue > 0)
            {
                xPos = yPos = scaleValue;
            }
            return new PresetValue() { ScaleHorizontal = xPos, ScaleVertical = yPos, Rotation = rotationEffectProperty.Value};
        }

        /// <summary>
        /// Compares the part with the frame, each stretched by the easy-mode aspect ratio, and
        /// truncates each adjusted size to an integer. Example with aspect 1.5 everywhere: a
        /// 600x400 part and an 1200x800 frame give 400*1.5=600 &gt;= 1.5*400. The height branch
        /// applies, and 100*600/(800*1.5)=50.
        /// </summary>
        private PresetValue CalcOriginalSizeValues()
        {
            double xPos = scale.Horizontal;
            double yPos = scale.Vertical;
            var parent = _parent;
            double trialValue;

            int partHeightAdjustedForRealPixelAspectRatio = (int)(parent.VisualPartHeight * parent.EasyModeAspectRatioValue);
            int partWidthAdjustedForRealPixelAspectRatio = (int)(parent.VisualPartWidth / parent.EasyModeAspectRatioValue);

            if (partHeightAdjustedForRealPixelAspectRatio >= parent.VisualPartAspectRatioValue * parent.VisualPartHeight)
            {
                int resHeightAdjustedForRealPixelAspectRatio = (int)(parent.EasyModeResolutionHeight * parent.EasyModeAspectRatioValue);

                trialValue = 100.0 * partHeightAdjustedForRealPixelAspectRatio / resHeightAdjustedForRealPixelAspectRatio;
            }
            else
            {
                int resWidthAdjustedForRealPixelAspectRatio = (int)(parent.EasyModeResolutionWidth / parent.EasyModeAspectRatioValue);

                trialValue = 100.0 * partWidthAdjustedForRealPixelAspectRatio / resWidthAdjustedForRealPixelAspectRatio;
            }

            // A non-positive result keeps the current scale values.
            if (trialValue > 0)
            {
                xPos = yPos = trialValue;
            }

            FXPropertyDouble rotationEffectProperty = _parent.GetBaseEffectItem(EffectType.Rotate).EffectProperty.Properties[0] as FXPropertyDouble;
            return new PresetValue() { ScaleHorizontal = xPos, ScaleVertical = yPos, Rotation = rotationEffectProperty.Value};
        }

        /// <summary>
        /// With canUndo, one history step with the base class's properties-changed action wraps the
        /// pan, position and scale writes, so they undo together.
        /// </summary>
        private void SetScaleAndPosition(double horizontal, double vertical, int presetIndex, bool canUndo = true)
        {
            if (canUndo)
            {
                History.Start("Set AnchorPoint, Position And Scale", GetEffectPropertiesChangedAction(), true);
            }

            SetScaleAndPositionInternal(horizontal, vertical, presetIndex);

            if (canUndo)
            {
                History.Commit();
            }
        }

        private void SetScaleAndPositionInternal(double horizontal, double vertical, int presetIndex)
        {
            var panEffectProperty = _parent.GetBaseEffectItem(EffectType.Pan).EffectProperty.Properties[0] as FXPropertyPosition;
            var posEffectProperty = _parent.GetBaseEffectItem(EffectType.Position).EffectProperty.Properties[0] as FXPropertyPosition;

            // Centers pan and position before writing the scale, so the PropertyChanged handler
            // sees centered values when it reselects; this lets an applied non-last preset match
            // again.
            panEffectProperty.ValueX = panEffectProperty.ValueY = posEffectProperty.ValueX = posEffectProperty.ValueY = 0.5;

            scale.Horizontal = horizontal;
            scale.Vertical = vertical;
            // Each of these writes can raise PropertyChanged and rerun the selection. Writing
            // PresetTemplate last lets the final pass prefer the applied index.
            scale.PresetTemplate = presetIndex;
        }
        #endregion

        /// <summary>
        /// Only the three scale properties trigger reselection; other notifications from the
        /// property are ignored.
        /// </summary>
        private void ScaleBasicEffectEditorItemViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           if (e.PropertyName == "Horizontal" || e.PropertyName == "Vertical" || e.PropertyName == "PresetTemplate")
            {
                this.UpdateSelectedItemStatusFromData();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the handler added in the constructor, which otherwise keeps this view model
            // reachable from the scale property.
            this.scale.PropertyChanged -= ScaleBasicEffectEditorItemViewModel_PropertyChanged;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Scale percentages and the rotation value captured when a preset is computed.
    /// </summary>
    public struct PresetValue
    {
        public double ScaleHorizontal
        {
            get;
            set;
        }

        public double ScaleVertical
        {
            get;
            set;
        }

        public double Rotation
        {
            get;
            set;
        }
    }
}
