/*
 * Keeps a rotation angle in a property palette in step with a list of preset choices, and turns a
 * chosen preset into an undoable change of the angle. When the model value changes or the editor
 * UI loads, the angle is matched against the preset angles and PresetValueIndex is set, with a
 * trailing custom entry added or removed. The isFromData flag keeps that sync from writing back to
 * the model. Picking a preset runs UpdateData, which sets the angle and may reset the scale
 * property inside one history action. Value drags also share one history action through
 * isPartOfAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities.UndoRedo;
using SelleVan.NVResources;
using System.ComponentModel;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Rotation Double Property View Model
    /// </summary>
    public sealed class RotationDoublePropertyViewModel : DoublePropertyViewModel
    {
        /// <summary>
        /// Default index 0; every change goes through OnPresetValueIndexChanged, which decides
        /// whether to write the angle back.
        /// </summary>
        public static readonly DependencyProperty PresetValueIndexProperty =
            DependencyProperty.Register("PresetValueIndex", typeof(int), typeof(RotationDoublePropertyViewModel),
                                         new UIPropertyMetadata(0, OnPresetValueIndexChanged));

        /// <summary>
        /// Starts true, so index changes before the first data sync (including the default) never
        /// touch the model. UpdateSelectedItemStatusFromData leaves it false, so later index
        /// changes coming from the UI call UpdateData.
        /// </summary>
        private bool isFromData = true;

        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="property">the property in data logic layer</param>
        /// <param name="propertyEffectItem">the item that this property belongs to in property palette</param>
        public RotationDoublePropertyViewModel(FXPropertyDouble property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        #endregion

        #region Overrides

        public override double Value
        {
            get
            {
                return ((FXPropertyDouble)model).Value;
            }
            set
            {
                // An equal value returns early, so no empty undo step is recorded.
                if (Value != value)
                {
                    // When UpdateData or a drag has already opened a history action, the setter
                    // joins it; otherwise each set is its own undo step.
                    if (!isPartOfAction)
                    {
                        History.Start("Value", GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    ((FXPropertyDouble)model).Value = value;

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        #endregion

        #region properties
        public ObservableCollection<string> PresetItemHeaders
        {
            get { return _presetItemHeaders; }
        }
        /// <summary>
        /// Indexes line up with presetValues. The last custom entry exists only while the angle
        /// matches no preset, because UpdateSelectedItemStatus removes and re-adds it.
        /// </summary>
        ObservableCollection<string> _presetItemHeaders = new ObservableCollection<string>
                {
                    Strings.PropertyPaletteClockwise0ItemHeader,
                    Strings.PropertyPaletteClockwise45ItemHeader,
                    Strings.PropertyPaletteClockwise90ItemHeader,
                    Strings.PropertyPaletteClockwise180ItemHeader,
                    Strings.PropertyPaletteCounterclockwise45ItemHeader,
                    Strings.PropertyPaletteCounterclockwise90ItemHeader,
                    Strings.PropertyPaletteCustomItemHeader,
                };

        /// <summary>
        /// Six angles matched by index to the first six headers, so a counterclockwise header maps
        /// to a negative value.
        /// </summary>
        IList<double> presetValues = new List<double>() { 0, 45, 90, 180, -45, -90 };

        public int PresetValueIndex
        {
            get { return (int)GetValue(PresetValueIndexProperty); }
            set { SetValue(PresetValueIndexProperty, value); }
        }

        #endregion

        #region event handlers

        public static void OnPresetValueIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var owner = (RotationDoublePropertyViewModel)d;
            // Ignores index changes made while syncing from data; only user selections write to
            // the model.
            if (!owner.isFromData)
                owner.UpdateData((int)e.NewValue);

        }
        #endregion

        #region Private Methods

        private void UpdateSelectedItemStatusFromData()
        {
            // Brackets the sync so the PresetValueIndex it sets is not treated as a user choice.
            isFromData = true;
            UpdateSelectedItemStatus();
            isFromData = false;

        }

        private void UpdateSelectedItemStatus()
        {
            // Example: 90 is close to presetValues[2], so the custom header is dropped if present
            // and the index becomes 2. For 30 nothing matches, so the header count goes from 6 to
            // 7 and the index becomes 6. The match uses AreClose rather than exact equality.
            double det = ((FXPropertyDouble)model).Value;
            bool found = false;
            int index = -1;

            for (int i = 0; i < presetValues.Count; i++)
            {
                if (DoubleUtilities.AreClose(det, presetValues[i]))
                {
                    found = true;
                    index = i;
                    break;
                }
            }

            if (found)
            {
                if (_presetItemHeaders.Count > presetValues.Count)
                    _presetItemHeaders.RemoveAt(presetValues.Count);
                PresetValueIndex = index;
            }
            else
            {
                if (_presetItemHeaders.Count == presetValues.Count)
                    _presetItemHeaders.Add(Strings.PropertyPaletteCustomItemHeader);
                PresetValueIndex = _presetItemHeaders.Count - 1;
            }
        }


        private void UpdateData(int selectedIndex)
        {
            // Selecting the custom entry (index 6) has no preset value, so nothing is written.
            if (selectedIndex < presetValues.Count)
            {
                ScalePropertyViewModel sc = null;

                // Without a PropertyManager parent, sc stays null and only the angle is set.
                PropertyManager pm = FindParent<PropertyManager>();
                bool m_bResolutionChanged = false;
                bool m_resizeMode = true;

                if (pm != null)
                {
                    sc = (ScalePropertyViewModel)pm.GetBaseProperty(EffectType.ScaleEffect);
                    AnchorPointPositionPropertyViewModel ap = (AnchorPointPositionPropertyViewModel)pm.GetBaseProperty(EffectType.AnchorPointEffect);
                    PositionPositionPropertyViewModel p = (PositionPositionPropertyViewModel)pm.GetBaseProperty(EffectType.PositionEffect);

                    // A keyframe on scale, anchor point, position or this rotation blocks the
                    // scale reset. So do a visible pillar-box filler or a graphics object.
                    bool haveKeyFrame = sc.IsKeyFrameChecked || ap.IsKeyFrameChecked || p.IsKeyFrameChecked || IsKeyFrameChecked;
                    bool isColigingBackground = pm.IsExistVisiablePillarBoxFillerEffect;
                    bool isGraphicObject = pm.IsGraphicsObject;

                    if (haveKeyFrame || isColigingBackground || isGraphicObject)
                    {
                        m_bResolutionChanged = false;
                    }
                    else
                    {
                        // Example: with a 1920x1080 resolution, a 1920x1080 visual part gives
                        // resize mode true, a 1080x1920 part gives false, and any other size gives
                        // no scale reset.
                        if ((EditingViewSolution.Current.Setting.Resolution.Width == pm.VisualPartWidth) && (EditingViewSolution.Current.Setting.Resolution.Height == pm.VisualPartHeight))
                        {
                            m_bResolutionChanged = true;
                            m_resizeMode = true;
                        }
                        else if ((EditingViewSolution.Current.Setting.Resolution.Height == pm.VisualPartWidth) && (EditingViewSolution.Current.Setting.Resolution.Width == pm.VisualPartHeight))
                        {
                            m_bResolutionChanged = true;
                            m_resizeMode = false;
                        }
                        else
                        {
                            m_bResolutionChanged = false;
                        }
                    }

                }
                // Set before assigning Value so the setter does not open its own history action.
                // The angle and any scale reset are then committed as one undo step.
                isPartOfAction = true;
                History.Start("UpdateData", GetEffectPropertiesChangedAction(), true);
                this.Value = presetValues[selectedIndex];
                if (sc != null && m_bResolutionChanged)
                {
                    // In resize mode, indexes 0 and 3 (0 and 180) keep the part's width and height
                    // lined up with the resolution. In swapped mode, indexes 2 and 5 (90 and -90)
                    // do the same. Only these selections reset the scale.
                    if ((((selectedIndex == 0) || (selectedIndex == 3)) && m_resizeMode) ||
                        (((selectedIndex == 2) || (selectedIndex == 5)) && !m_resizeMode))
                    {
                        sc.UpdateDataFromRotation(0);
                    }
                }
                History.Commit();

                isPartOfAction = false;
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Hooks the value editor's edit and drag events, syncs the preset index, then refreshes
        /// the scale property's presets, which depend on this rotation.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
            var valueEditor = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
            if (valueEditor != null)
            {
                valueEditor.PreValueEdit += OnPreValueEdit;
                valueEditor.ValueDragStarted += OnValueDragStarted;
                valueEditor.ValueDragCompleted += OnValueDragCompleted;
            }


            UpdateSelectedItemStatusFromData();


            ScalePropertyViewModel sc = (ScalePropertyViewModel)FindParent<PropertyManager>().GetBaseProperty(EffectType.ScaleEffect);
            if (sc != null)
            {
                sc.ResetPresetValues();
                sc.UpdateSelectedItemStatusFromData();
            }
        }


        /// <summary>
        /// Detaches the same three handlers attached on load, so the editor keeps no references to
        /// this view model.
        /// </summary>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            var valueEditor = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
            if (valueEditor != null)
            {
                valueEditor.PreValueEdit -= OnPreValueEdit;
                valueEditor.ValueDragStarted -= OnValueDragStarted;
                valueEditor.ValueDragCompleted -= OnValueDragCompleted;
            }
        }

        protected override void PropertyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.PropertyPropertyChanged(sender, e);
            // Only a Value change re-syncs the preset index and the scale presets.
            if (e.PropertyName == "Value")
            {
                UpdateSelectedItemStatusFromData();

                ScalePropertyViewModel sc = (ScalePropertyViewModel) FindParent<PropertyManager>().GetBaseProperty(EffectType.ScaleEffect);
                if (sc != null)
                {
                    sc.ResetPresetValues();
                    sc.UpdateSelectedItemStatusFromData();
                }
            }
        }

        /// <summary>
        /// Opens one history action for the whole drag. Every Value set during the drag sees
        /// isPartOfAction and skips its own history step.
        /// </summary>
        void OnValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Value", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();


        }

        /// <summary>
        /// Must follow OnValueDragStarted; it commits the drag's single action and lets later sets
        /// record their own steps.
        /// </summary>
        void OnValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// Adds nothing beyond base disposal; the editor handlers are removed in
        /// OnDataTypeUIUnLoaded instead.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion
    }
}
