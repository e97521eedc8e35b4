/*
 * Keeps one scale preset selector in step with a list of child scale effect view models. When the
 * user picks a preset here, the dependency property callback applies that index to every child
 * inside one undo transaction. When any child's own preset index changes, a value-changed
 * subscription recomputes the shared selection from the children. The isFromData flag is raised
 * during that recompute so the callback does not push the value back down. The subscriptions made
 * in the constructor are removed again in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using SelleVan.Utilities.UndoRedo;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
    public class CompositeScaleBasicEffectEditorItemViewModel : BasicEffectEditorItemViewModel
    {
        #region Private Fields
        /// <summary>
        /// Child view models that this item drives together; the header logic below reads index 0,
        /// so it expects at least one child.
        /// </summary>
        private IList<ScaleBasicEffectEditorItemViewModel> scaleEffects;
        /// <summary>
        /// Headers shown in the selector; one blank entry is appended at the end while the children
        /// report a custom scale.
        /// </summary>
        private ObservableCollection<string> _presetItemHeaders = new ObservableCollection<string>
        {
            Strings.PropertyPaletteFitToScreenItemHeader,
            Strings.PropertyPaletteScaleAndFitItemHeader,
            Strings.PropertyPaletteOriginalSizeItemHeader,            
        };
        #endregion

        #region Constructor
        /// <summary>
        /// Passes no EffectItem and no apply-all to the base, then listens to each child's
        /// PresetValueIndex so the shared selection follows child-side edits.
        /// </summary>
        public CompositeScaleBasicEffectEditorItemViewModel(EffectEditorViewModel parent, IList<ScaleBasicEffectEditorItemViewModel> scaleEffectList)
            : base(parent, null, false)
        {
            scaleEffects = scaleEffectList;

            foreach (ScaleBasicEffectEditorItemViewModel item in scaleEffects)
            {
                System.ComponentModel.DependencyPropertyDescriptor
                    .FromProperty(ScaleBasicEffectEditorItemViewModel.PresetValueIndexProperty, typeof(ScaleBasicEffectEditorItemViewModel))
                    .AddValueChanged(item, OnPresetValueIndexChanged);
            }
        }
        #endregion

        #region Properties

        public override string Name
        {
            get
            {
                return Strings.EditingScale;
            }
        }

        public ObservableCollection<string> PresetItemHeaders
        {
            get { return _presetItemHeaders; }
        }

        /// <summary>
        /// Changes to this value run the static callback, which writes the new index into all
        /// children unless the change came from recomputing the children.
        /// </summary>
        public static readonly DependencyProperty PresetValueIndexProperty =
            DependencyProperty.Register("PresetValueIndex", typeof(int),
            typeof(CompositeScaleBasicEffectEditorItemViewModel), new UIPropertyMetadata(0, OnPresetValueIndexChanged));

        public int PresetValueIndex
        {
            get { return (int)GetValue(PresetValueIndexProperty); }
            set { SetValue(PresetValueIndexProperty, value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Skipped while isFromData is set, because that change was derived from the children and
        /// writing it back would repeat the update.
        /// </summary>
        public static void OnPresetValueIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)        
        {
            CompositeScaleBasicEffectEditorItemViewModel viewModel = (CompositeScaleBasicEffectEditorItemViewModel)d;

            //In order to avoid the double action is called when this property is changed from other changed.
            if (!viewModel.isFromData)
            {
                //Get the effect TimelineRange which will be triggered. 
                List<TimelineRange> effectTimeranges = new List<TimelineRange>();
                foreach (ScaleBasicEffectEditorItemViewModel scaleEffectViewModel in viewModel.scaleEffects)
                {
                    effectTimeranges.Add(new TimelineRange(scaleEffectViewModel.DataModel.StartTime,
                                                        scaleEffectViewModel.DataModel.Duration));
                }

                // Choosing scale-to-fit while any child has black bars removed records a full
                // timeline refresh; otherwise the undo unit refreshes only the collected time
                // ranges of the children.
                if ((int)e.NewValue == (int)DefaultScaleType.ScaleToFit
                    && viewModel.scaleEffects.Any(scale => scale.HasBlackBarsRemoved))
                {
                    viewModel.History.Start("Set AnchorPoint, Position And Scale",
                                                EditingViewSolution.OnTimelineChanged);
                }
                else
                {
                    viewModel.History.Start("Set AnchorPoint, Position And Scale",
                                                new ActionUndoUnit<IList<TimelineRange>>(
                                                        EditingViewSolution.OnEffectPropertiesChanged,
                                                        effectTimeranges));
                }

                // Each child is updated inside the open history transaction, so one undo reverts
                // all of them together.
                foreach (ScaleBasicEffectEditorItemViewModel scaleEffectViewModel in viewModel.scaleEffects)
                {
                    scaleEffectViewModel.UpdateDataInternal((int)e.NewValue);
                }

                viewModel.History.Commit();

                // Update TimelineScaleSelection to record the scale type
                int selection = (int)e.NewValue;
                // Only indices inside the first child's preset list are recorded. The appended
                // blank entry has an index equal to that count, and -1 means no selection, so
                // neither is stored.
                if (selection > -1
                    && viewModel.scaleEffects.Count > 0
                    && selection < viewModel.scaleEffects[0].presetValues.Count)
                {
                    EditingSolution.TimelineScaleSelection = (DefaultScaleType)selection;
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The flag stays set only for the recompute, so the resulting PresetValueIndex change does
        /// not start a history transaction.
        /// </summary>
        internal void UpdateSelectedItemStatusFromData()
        {
            isFromData = true;
            UpdateSelectedItemStatus();
            isFromData = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the one header shared by all children. If it is the custom header, the blank entry
        /// is selected; a mixed result becomes the empty string. For example, one child on "Fit to
        /// screen" and one on "Original size" gives an empty header; the blank entry is removed,
        /// IndexOf returns -1 and nothing is selected.
        /// </summary>
        private void UpdateSelectedItemStatus()
        {
            string currentHeader = null;
            foreach (ScaleBasicEffectEditorItemViewModel scaleEffect in scaleEffects)
            {
                string presetText = scaleEffect.PresetItemHeaders[scaleEffect.PresetValueIndex];
                if (currentHeader == null)
                {
                    currentHeader = presetText;
                }
                else if (presetText != currentHeader)
                {
                    currentHeader = string.Empty;
                    break;
                }
            }

            if (currentHeader == Strings.PropertyPaletteCustomItemHeader)
            {
                // The blank entry is added only once: the header count equals the preset count
                // exactly when it is absent.
                if (_presetItemHeaders.Count == scaleEffects[0].presetValues.Count)
                    _presetItemHeaders.Add(string.Empty);
                PresetValueIndex = _presetItemHeaders.Count - 1;
            }
            else
            {
                if (_presetItemHeaders.Count > scaleEffects[0].presetValues.Count)
                    _presetItemHeaders.Remove(string.Empty);
                PresetValueIndex = _presetItemHeaders.IndexOf(currentHeader);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs when any child's PresetValueIndex changes and recomputes the combined selection.
        /// </summary>
        private void OnPresetValueIndexChanged(object sender, EventArgs e)
        {
            UpdateSelectedItemStatusFromData();
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Removes the same handlers added in the constructor, so the children stop calling back
        /// into this disposed item.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (ScaleBasicEffectEditorItemViewModel item in scaleEffects)
            {
                System.ComponentModel.DependencyPropertyDescriptor
                    .FromProperty(ScaleBasicEffectEditorItemViewModel.PresetValueIndexProperty, typeof(ScaleBasicEffectEditorItemViewModel))
                    .RemoveValueChanged(item, OnPresetValueIndexChanged);
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
