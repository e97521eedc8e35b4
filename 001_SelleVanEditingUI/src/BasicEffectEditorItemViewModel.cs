/*
 * Provides editor view models for basic effects, plus a composite that drives several rotation
 * effects through one shared preset selector. The composite listens for PresetValueIndex changes
 * on each child and recomputes a shared selection from the children's headers. A choice the user
 * makes is pushed back to every child inside one undo history transaction. The isFromData flag
 * separates data-driven syncs from user edits, so a sync neither records history nor rewrites the
 * children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public class BasicEffectEditorItemViewModel : EffectEditorItemViewModel
    {
        /// <summary>
        /// Starts true, so changes to PresetValueIndex are ignored until
        /// UpdateSelectedItemStatusFromData first runs and clears the flag.
        /// </summary>
        protected bool isFromData = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicEffectEditorItemViewModel"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="item">The managed item.</param>
        /// <param name="isShowApplyAll">A value describing whether to show apply all button.</param>
        public BasicEffectEditorItemViewModel(EffectEditorViewModel parent, EffectItem item, bool isShowApplyAll)
            : base(parent, item, isShowApplyAll)
        {
            
        }
    }

    public class CompositeRotationBasicEffectEditorItemViewModel : BasicEffectEditorItemViewModel
    {
        private IList<RotationBasicEffectEditorItemViewModel> rotationEffects;
        public static readonly DependencyProperty PresetValueIndexProperty =
            DependencyProperty.Register("PresetValueIndex", typeof(int), typeof(CompositeRotationBasicEffectEditorItemViewModel), new UIPropertyMetadata(0, OnPresetValueIndexChanged));

        /// <summary>
        /// Six rotation angles; the header list has one more entry, for the custom choice, so that
        /// header's index falls past this list.
        /// </summary>
        private IList<double> presetValues = new List<double>() { 0, 45, 90, 180, -45, -90 };
        private ObservableCollection<string> _presetItemHeaders = new ObservableCollection<string>()
        {
           Strings.PropertyPaletteClockwise0ItemHeader,
           Strings.PropertyPaletteClockwise45ItemHeader,
           Strings.PropertyPaletteClockwise90ItemHeader,
           Strings.PropertyPaletteClockwise180ItemHeader,
           Strings.PropertyPaletteCounterclockwise45ItemHeader,
           Strings.PropertyPaletteCounterclockwise90ItemHeader,
           Strings.PropertyPaletteCustomItemHeader,
        };

        public CompositeRotationBasicEffectEditorItemViewModel(EffectEditorViewModel parent, IList<RotationBasicEffectEditorItemViewModel> rotationEffectList)
            : base(parent, null, false)
        {
            this.rotationEffects = rotationEffectList;
            foreach (var item in this.rotationEffects)
            {
                // Child PresetValueIndex changes trigger a resync; Dispose removes these handlers
                // with the same descriptor.
                DependencyPropertyDescriptor.FromProperty(RotationBasicEffectEditorItemViewModel.PresetValueIndexProperty, typeof(RotationBasicEffectEditorItemViewModel)).AddValueChanged(item, OnPresetValueIndexChanged);
            }
        }

        public override string Name
        {
            get
            {
                return Strings.EditingRotation;
            }
        }
        
        /// <summary>
        /// Gets all preset item headers.
        /// </summary>
        public ObservableCollection<string> PresetItemHeaders
        {
            get { return this._presetItemHeaders; }
        }

        /// <summary>
        /// Gets or sets the preset value index.
        /// </summary>
        public int PresetValueIndex
        {
            get { return (int)GetValue(PresetValueIndexProperty); }
            set { SetValue(PresetValueIndexProperty, value); }
        }

        /// <summary>
        /// PresetValueIndex property changed callback.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public static void OnPresetValueIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CompositeRotationBasicEffectEditorItemViewModel viewModel = (CompositeRotationBasicEffectEditorItemViewModel)d;
            // Only user-made selections act; during a data sync the flag is true and this callback
            // does nothing.
            if (!viewModel.isFromData)
            {
                // Records each child's start time and duration before the change, so undo can pass
                // these ranges to EditingViewSolution.OnEffectPropertiesChanged.
                List<TimelineRange> timelineRangeList = new List<TimelineRange>();
                foreach (var rotationEffect in viewModel.rotationEffects)
                {
                    timelineRangeList.Add(new TimelineRange(rotationEffect.DataModel.StartTime, rotationEffect.DataModel.Duration));
                }

                viewModel.History.Start("Set Rotation", new ActionUndoUnit<IList<TimelineRange>>(EditingViewSolution.OnEffectPropertiesChanged, timelineRangeList));
                foreach (var rotationEffect in viewModel.rotationEffects)
                {
                    // The same index is given to every child, so all rotation effects end on one
                    // preset.
                    rotationEffect.UpdateDataInternal((int)e.NewValue);
                } 
                // Commit makes the child updates one "Set Rotation" undo step.
                viewModel.History.Commit();
            }
        }

        /// <summary>
        /// Sets the flag around the sync so its own PresetValueIndex assignment is not treated as a
        /// user edit, then clears it so later changes count as edits.
        /// </summary>
        internal void UpdateSelectedItemStatusFromData()
        {
            isFromData = true;
            UpdateSelectedItemStatus();
            isFromData = false;
        }

        private void UpdateSelectedItemStatus()
        {
            string currentValue = null;

            // Collapses child headers into one value, for example "90" and "90" give "90", while
            // "90" and "45" give an empty string.
            foreach (RotationBasicEffectEditorItemViewModel item in rotationEffects)
            {
                string itemString = item.PresetItemHeaders[item.PresetValueIndex];
                if (currentValue == null)
                {
                    currentValue = itemString;
                }
                else if (itemString != currentValue)
                {
                    currentValue = string.Empty;
                    break;
                }
            }
            
            // When every child is custom, an empty placeholder entry is added and selected. It is
            // added only while the header count equals the first child's preset value count, so it
            // is never added twice. This branch requires at least one rotation effect.
            if (currentValue == Strings.PropertyPaletteCustomItemHeader)
            {
                if (this._presetItemHeaders.Count == rotationEffects[0].presetValues.Count)
                {
                    _presetItemHeaders.Add(string.Empty);
                }

                PresetValueIndex = _presetItemHeaders.Count - 1;
            }
            else
            {
                // In any other case the placeholder is removed. For mixed values, IndexOf of the
                // empty string then yields -1, leaving nothing selected.
                if (this._presetItemHeaders.Count > rotationEffects[0].presetValues.Count)
                {
                    _presetItemHeaders.Remove(string.Empty);
                }

                PresetValueIndex = _presetItemHeaders.IndexOf(currentValue);
            }
        }

        /// <summary>
        /// Instance handler for child value changes, distinct from the static dependency property
        /// callback of the same name.
        /// </summary>
        private void OnPresetValueIndexChanged(object sender, EventArgs e)
        {
            UpdateSelectedItemStatusFromData();
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from each child before base disposal, so the children no longer call back
            // into this instance.
            foreach (var item in this.rotationEffects)
            {
                DependencyPropertyDescriptor.FromProperty(RotationBasicEffectEditorItemViewModel.PresetValueIndexProperty, typeof(RotationBasicEffectEditorItemViewModel)).RemoveValueChanged(item, OnPresetValueIndexChanged);
            }
            base.Dispose(disposing);
        }
    }
}
