/*
 * Keeps the rotation effect's numeric angle and a preset dropdown index in step, in both
 * directions. When the index changes from the UI, OnPresetValueIndexChanged passes it to
 * UpdateData, then SetValue (inside a history transaction), then SetInternalValue, which writes
 * the angle and may reset the scale effect. When the angle changes in the data model, the
 * PropertyChanged handler recomputes the index and refreshes the scale editor. The shared
 * isFromData flag marks index updates that come from the data, so they are not written back again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public class RotationBasicEffectEditorItemViewModel : BasicEffectEditorItemViewModel
    {
        /// <summary>
        /// Defaults to index 0, which is the 0-degree preset; every change runs
        /// OnPresetValueIndexChanged.
        /// </summary>
        public static readonly DependencyProperty PresetValueIndexProperty = DependencyProperty.Register("PresetValueIndex", typeof(int), typeof(RotationBasicEffectEditorItemViewModel), new UIPropertyMetadata(0, OnPresetValueIndexChanged));

        Editing.FXPropertyDouble rotation;

        /// <summary>
        /// The angles line up by position with the first six headers, so an index is valid for
        /// writing data only when it is below presetValues.Count (six).
        /// </summary>
        internal IList<double> presetValues = new List<double> { 0, 45, 90, 180, -45, -90, };
        /// <summary>
        /// The seventh header is the "custom" entry. UpdateSelectedItemStatus adds or removes it,
        /// so the list holds six or seven items depending on whether the current angle matches a
        /// preset.
        /// </summary>
        ObservableCollection<string> _presetItemHeaders = new ObservableCollection<string>() {NVResources.Strings.PropertyPaletteClockwise0ItemHeader,
                                                        NVResources.Strings.PropertyPaletteClockwise45ItemHeader,
                                                        NVResources.Strings.PropertyPaletteClockwise90ItemHeader,
                                                        NVResources.Strings.PropertyPaletteClockwise180ItemHeader,
                                                        NVResources.Strings.PropertyPaletteCounterclockwise45ItemHeader,
                                                        NVResources.Strings.PropertyPaletteCounterclockwise90ItemHeader,
                                                        NVResources.Strings.PropertyPaletteCustomItemHeader };

        public RotationBasicEffectEditorItemViewModel(EffectEditorViewModel parent, Editing.EffectItem item, bool isShowApplyAll) :
            base(parent, item, isShowApplyAll)
        {
            // This runs before the handler is attached, and under isFromData, so building the view
            // model sets the index without writing a value back or recording history.
            UpdateSelectedItemStatusFromData();
            rotation = DataModel.EffectProperty.Properties[0] as Editing.FXPropertyDouble;
            rotation.PropertyChanged += RotationBasicEffectEditorItemViewModel_PropertyChanged;
        }

        public System.Collections.ObjectModel.ObservableCollection<string> PresetItemHeaders
        {
            get
            {
                return _presetItemHeaders;
            }
        }

        public int PresetValueIndex
        {
            get
            {
                return (int)GetValue(PresetValueIndexProperty);
            }

            set
            {
                SetValue(PresetValueIndexProperty, value);
            }
        }

        public static void OnPresetValueIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RotationBasicEffectEditorItemViewModel target = d as RotationBasicEffectEditorItemViewModel;
            // Index changes made while syncing from data are ignored here; otherwise reading the
            // angle would write it again and open a new history entry.
            if (!target.isFromData)
                target.UpdateData((int)(e.NewValue));

        }

        private void UpdateSelectedItemStatusFromData()
        {
            // The flag is only raised for the duration of UpdateSelectedItemStatus, so any index
            // change made inside it is treated as coming from data.
            isFromData = true;
            UpdateSelectedItemStatus();
            isFromData = false;
        }

        private void SetValue(double value, int selectedIndex)
        {
            // Start and Commit wrap the write so the angle change and any scale reset become one
            // undoable step.
            History.Start("Value", GetEffectPropertiesChangedAction(), true);
            SetInternalValue(value, selectedIndex);
           
            History.Commit();
        }

        /// <summary>
        /// Same as UpdateData but without opening a history transaction, for callers that manage
        /// history themselves; the custom index (six) is ignored.
        /// </summary>
        internal void UpdateDataInternal(int selectedIndex)
        {
            if (selectedIndex < presetValues.Count)
            {
                SetInternalValue(presetValues[selectedIndex], selectedIndex);
            }
        }

        private void SetInternalValue(double value, int selectedIndex)
        {
            ((Editing.FXPropertyDouble)(DataModel.EffectProperty.Properties[0])).Value = value;
            // The scale adjustment applies only to image-type image items and to video items.
            if ((_parent.HostModel is Editing.ImageItem && (_parent.HostModel as Editing.ImageItem).AssetType == Assets.Interface.AssetType.Image) || _parent.HostModel is Editing.VideoItem)
            {
                var item = _parent.HostModel as Editing.SourceItem;
                if (!item.IsExistVisiablePillarBoxEffect)
                {
                    int finialProWidth = EditingViewSolution.Current.Setting.Resolution.Width;
                    int finialProHeight = EditingViewSolution.Current.Setting.Resolution.Height;
                    int imageWidth = item.AssetID.MediaAsset.Resolution.Width;
                    int imageHeight = item.AssetID.MediaAsset.Resolution.Height;
                    // For a source rotated by 90 or 270 degrees, width and height are swapped so
                    // the comparison uses its displayed shape.
                    if (item.AssetID.MediaAsset.Rotation == 90d || item.AssetID.MediaAsset.Rotation == 270d)
                    {
                        imageWidth = item.AssetID.MediaAsset.Resolution.Height;
                        imageHeight = item.AssetID.MediaAsset.Resolution.Width;
                    }

                    // The scale is reset when the rotated source exactly fills the project frame.
                    // For example, with a 1920x1080 project, a 1920x1080 source at index 0 or 3 (0
                    // or 180 degrees) qualifies, and so does a 1080x1920 source at index 2 or 5
                    // (90 or -90 degrees).
                    if ((imageWidth == finialProWidth && imageHeight == finialProHeight && (selectedIndex == 0 || selectedIndex == 3)) ||
                        (imageWidth == finialProHeight && imageHeight == finialProWidth && (selectedIndex == 2 || selectedIndex == 5)))
                    {
                        var scaleItem = _parent.GetBaseEffectEditorItemViewModel(Editing.EffectType.EFFECT_SCALE) as ScaleBasicEffectEditorItemViewModel;
                        if (scaleItem != null)
                            scaleItem.UpdateDataFromRotation(0);
                    }
                }
            }
        }

        private void UpdateSelectedItemStatus()
        {
            double value = ((Editing.FXPropertyDouble)(DataModel.EffectProperty.Properties[0])).Value;
            // This is an exact double match. An angle of 45 maps to index 1, while 30 matches no
            // preset and selects the custom entry.
            if (presetValues.Contains(value))
            {
                // Drops the custom header once the angle is a preset again, so the dropdown shows
                // only the six presets.
                if (_presetItemHeaders.Count > presetValues.Count)
                {
                    _presetItemHeaders.RemoveAt(presetValues.Count);
                }
                this.PresetValueIndex = presetValues.IndexOf(value);
            }
            else
            {
                // Adds the custom header only if it is not already present, so it never appears
                // twice; the index then points to it (six).
                if (_presetItemHeaders.Count == presetValues.Count)
                {
                    _presetItemHeaders.Add(NVResources.Strings.PropertyPaletteCustomItemHeader);
                }
                this.PresetValueIndex = _presetItemHeaders.Count - 1;
            }            
        }

        private void UpdateData(int selectedIndex)
        {
            // Selecting the custom entry writes nothing, because it has no preset angle.
            if (selectedIndex < presetValues.Count)
            {
                SetValue(presetValues[selectedIndex], selectedIndex);
            }
        }

        private void RotationBasicEffectEditorItemViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to the angle itself resync the dropdown.
            if (e.PropertyName == "Value")
            {
                UpdateSelectedItemStatusFromData();

                var scaleItem = _parent.GetBaseEffectEditorItemViewModel(Editing.EffectType.EFFECT_SCALE) as ScaleBasicEffectEditorItemViewModel;
                if (scaleItem != null)
                {
                    // The scale editor's presets depend on the rotation, so they are rebuilt
                    // before its selection is re-read from data.
                    scaleItem.ResetPresetValues();
                    scaleItem.UpdateSelectedItemStatusFromData();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Detaches from the rotation property so it no longer holds this view model or calls
            // it after disposal.
            rotation.PropertyChanged -= RotationBasicEffectEditorItemViewModel_PropertyChanged;
        }
    }
}
