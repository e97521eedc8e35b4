/*
 * View model for a text item on the timeline. It wraps the TextItem model held in the base class's
 * _model and passes that model's frames, properties and flags straight through. Cut, roll, slip
 * and trim are refused for items in a PIG group. The context menu takes one of two forms, chosen
 * by whether the item's parent is a SubtitleTrack. The subtitle form adds a command that copies
 * this item's text style onto every other text item on the same track inside one history unit.
 * Double-click publishes property events, and the favorites logic acts on the timeline's whole
 * selection.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.EditingUI.Properties;
using SelleVan.Movie.Interface;
using System.Collections.ObjectModel;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The accessors cast _model to TextItem. The direct casts would throw InvalidCastException for
    /// another model type. The `as` casts in FirstFrame, LastFrame, SerialFrames and IsCustom would
    /// instead yield null and fail on member access.
    /// </summary>
    public class TextItemViewModel : SourceItemViewModel
    {
        /// <summary>
        /// Created on the first read of IApplyStyleToAllSubtitlesCommand and reused on every later
        /// read.
        /// </summary>
        private DelegateCommand<object> _applyStyleToAllSubtitlesCommand;

        public TextItemViewModel(TextItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
        }

        public Guid ID { get { return ((TextItem)_model).NeeGuid; } }
        /// <summary>
        /// True only when the model's direct parent is a SubtitleTrack, and InitContextMenu uses
        /// this to pick which menu to build.
        /// </summary>
        public bool IsSubtitleTrackItem { get { return ((TextItem)_model).Parent is SubtitleTrack; } }
        public FrameSource FirstFrame { get { return (_model as TextItem).FirstFrame; } }
        public FrameSource LastFrame { get { return (_model as TextItem).LastFrame; } }
        public ObservableCollection<FrameSource> SerialFrames { get { return (_model as TextItem).SerialFrames; } }
        public PropertySet TextEffectProperty { get { return ((TextItem)_model).TextEffectProperty; } }
        /// <summary>
        /// Reads and writes go straight to the model, so the expanded state is kept on the TextItem
        /// and not on this view model.
        /// </summary>
        public bool IsPropertyExpanded
        {
            get { return ((TextItem)_model).IsPropertyExpanded; }
            set { ((TextItem)_model).IsPropertyExpanded = value; }
        }

        /// <summary>
        /// CanCut, CanRoll, CanSlip and CanTrim all follow one rule: false when GroupType is PIG,
        /// true for any other group type.
        /// </summary>
        public override bool CanCut
        {
            get
            {
                if (_model.GroupType == ItemGroupType.PIG)
                    return false;
                else
                    return true;
            }
        }

        public override bool CanRoll
        {
            get
            {
                if (_model.GroupType == ItemGroupType.PIG)
                    return false;
                else
                    return true;
            }
        }

        public override bool CanSlip
        {
            get
            {
                if (_model.GroupType == ItemGroupType.PIG)
                    return false;
                else
                    return true;
            }
        }

        public override bool CanTrim
        {
            get
            {
                if (_model.GroupType == ItemGroupType.PIG)
                    return false;
                else
                    return true;
            }
        }


        public bool IsCustom
        {
            get { return (_model as TextItem).IsCustom; }
        }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
	
        /// <summary>
        /// The subtitle branch returns early, so none of the clip entries below are added for
        /// subtitle items. The null entries sit between groups of commands.
        /// </summary>
        protected override void InitContextMenu()
        {
            if (IsSubtitleTrackItem)
            {
                InitSubtitleContextMenu();
                return;
            }

            MenuActions.Add(new MenuItemSource(ClipMenuStringSetDuration, GeneralCommands.OpenTimeStretchCommand));
            MenuActions.Add(null);
            // The ungroup entry appears only for PIG-grouped items and passes the model itself as
            // the command parameter.
            if (this.GroupType == ItemGroupType.PIG)
                MenuActions.Add(new MenuItemSource(NVResources.Strings.GetString("EditingUI.UnGroupPip"), TimelineCommands.UnGroupCommand, _model));
            // Kept in the inherited _showKeyframeMenuItem field, so this entry can still be
            // reached after the menu is built.
            _showKeyframeMenuItem = new MenuItemSource(ClipMenuStringHideEffectTrack, IShowKeyframeCommand);
            MenuActions.Add(_showKeyframeMenuItem);
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAllEffects, TimelineCommands.DelecteAllEffectsCommand));
            MenuActions.Add(null);
            // Cut / Copy / Paste				
            MenuActions.Add(new MenuItemSource(ClipMenuStringCut, TimelineCommands.CutItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringCopy, TimelineCommands.CopyItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringPaste, IPasteItemsCommand));
            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(ClipMenuStringAddToFavorite, AddToFavoritesCommand));
            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(ClipMenuStringDelete, TimelineCommands.DeleteItemsCommand));
            // Uses the same DeleteItemsCommand as the plain delete entry. The two differ only by
            // the TrackOperateMode.KeepGapWithDestroyStructure parameter passed here.
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAndCloseGap, TimelineCommands.DeleteItemsCommand, TrackOperateMode.KeepGapWithDestroyStructure));
            // Clip Marker
            var clipMarker = new MenuItemSource(ClipMenuStringClipMarker, null);
            clipMarker.Items.Add(new ClipMarkerMenuItemSource(ClipMenuStringSetMarker, ISetClipMarkerCommand));
            clipMarker.Items.Add(new MenuItemSource(ClipMenuStringPreviousMarker, IPreviousClipMarkerCommand));
            clipMarker.Items.Add(new MenuItemSource(ClipMenuStringNextMarker, INextClipMarkerCommand));
            clipMarker.Items.Add(new MenuItemSource(ClipMenuStringDeleteMarker, IDeleteClipMarkerCommand));
            clipMarker.Items.Add(new MenuItemSource(ClipMenuStringDeleteAllMarkers, IDeleteAllClipMarkersCommand));
            MenuActions.Add(clipMarker);

            // The label colour entry is built with a null third argument.
            ColorMenuItemSource label = new ColorMenuItemSource(ClipMenuStringLabel, IChangeLabelCommand, null);      
            MenuActions.Add(label);
        }

        /// <summary>
        /// Starts with the apply-style-to-all entry and then repeats the clip menu's
        /// cut/copy/paste, delete, marker and label entries. It leaves out set-duration, ungroup,
        /// keyframe, delete-all-effects and add-to-favorites.
        /// </summary>
        private void InitSubtitleContextMenu()
        {
            MenuActions.Add(new MenuItemSource(NVResources.Strings.GetString("EditingUI.SubtitleApplyStyleToAll"), IApplyStyleToAllSubtitlesCommand));
            MenuActions.Add(null);
            // Cut / Copy / Paste				
            MenuActions.Add(new MenuItemSource(ClipMenuStringCut, TimelineCommands.CutItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringCopy, TimelineCommands.CopyItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringPaste, IPasteItemsCommand));

            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(ClipMenuStringDelete, TimelineCommands.DeleteItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAndCloseGap, TimelineCommands.DeleteItemsCommand, TrackOperateMode.KeepGapWithDestroyStructure));

            // Clip Marker
            var clipMarker = new MenuItemSource(ClipMenuStringClipMarker, null);
            clipMarker.Items.Add(new ClipMarkerMenuItemSource(ClipMenuStringSetMarker, ISetClipMarkerCommand));
            clipMarker.Items.Add(new MenuItemSource(ClipMenuStringPreviousMarker, IPreviousClipMarkerCommand));
            clipMarker.Items.Add(new MenuItemSource(ClipMenuStringNextMarker, INextClipMarkerCommand));
            clipMarker.Items.Add(new MenuItemSource(ClipMenuStringDeleteMarker, IDeleteClipMarkerCommand));
            clipMarker.Items.Add(new MenuItemSource(ClipMenuStringDeleteAllMarkers, IDeleteAllClipMarkersCommand));
            MenuActions.Add(clipMarker);

            ColorMenuItemSource label = new ColorMenuItemSource(ClipMenuStringLabel, IChangeLabelCommand, null);
            MenuActions.Add(label);

        }

        /// <summary>
        /// The lambda ignores its parameter, and only an execute delegate is supplied to the
        /// command.
        /// </summary>
        public ICommand IApplyStyleToAllSubtitlesCommand
        {
            get
            {
                if (_applyStyleToAllSubtitlesCommand == null)
                {
                    _applyStyleToAllSubtitlesCommand = new DelegateCommand<object>(param => { ApplyStyleToAllSubtitles(); });
                }
                return _applyStyleToAllSubtitlesCommand;
            }
        }

        /// <summary>
        /// Example: a subtitle track holding text items A, B and C plus one non-text item, with
        /// this model being A. B and C each get A's style through CopyTextStyleProperties. A is
        /// skipped by reference equality and the non-text item is skipped by the failed cast.
        /// </summary>
        private void ApplyStyleToAllSubtitles()
        {
            var thisAsTextItem = _model as TextItem;
            var subtitleTrack = thisAsTextItem?.Parent as SubtitleTrack;
            // Both checks come before History.Start, so an early return never opens a history
            // unit.
            if (thisAsTextItem == null || subtitleTrack == null)
                return;

            // Every CopyTextStyleProperties call below runs between Start and the matching Commit,
            // under the "Undo_Unit_ApplySubtitleStyle" name. EditingViewSolution.OnTimelineChanged
            // is handed to Start along with it.
            History.Start("Undo_Unit_ApplySubtitleStyle", EditingViewSolution.OnTimelineChanged);

            foreach (var item in subtitleTrack.Items)
            {
                var other = item as TextItem;
                if (other == null || other == thisAsTextItem)
                    continue;

                other.CopyTextStyleProperties(thisAsTextItem);
            }
            History.Commit();
        }

        internal override void OnAddedToTrack()
        {
            base.OnAddedToTrack();
        }

        /// <summary>
        /// The base handler runs first, then ShowPropertyAction is published for DataModel wherever
        /// the item sits. The steps below run only when a TimelineViewModel ancestor exists.
        /// </summary>
        protected override void OnMouseDoubleClicked(object sender)
        {
            base.OnMouseDoubleClicked(sender);

            EditingSolution.GetEvent<ItemActionEvent>().Publish(new ItemActionEventArgs(ItemAction.ShowPropertyAction, DataModel));

            if (FindParent<TimelineViewModel>() != null)
            {
                // The expand-tab event fires when either the effect palette or its property
                // section is collapsed. RefreshProperty is then published for this view model
                // whether or not that event fired.
                if (!EditingViewSolution.EditViewModel.IsEffectPaletteExpanded || !EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsPropertyExpanded)
                    EditingSolution.GetEvent<PropertyExpandTabEvent>().Publish(EventArgs.Empty);
                EditingSolution.GetEvent<PropertyActionEvent>().Publish(new PropertyActionEventArgs(PropertyAction.RefreshProperty, this));
            }
        }

        /// <summary>
        /// Acts on every selected item of the enclosing timeline, not just this one, and does
        /// nothing when no timeline ancestor exists. Custom items are added by effect asset type
        /// and custom name. Any other item only has its effect asset flagged as favorite, and only
        /// when that asset is not null.
        /// </summary>
        protected override void AddToFavorites()
        {
            TimelineViewModel currentTimeline = FindParent<TimelineViewModel>();
            if (currentTimeline != null)
            {
                foreach (VisualItemViewModel vm in currentTimeline.SelectItems)
                {
                    ICustomizableItem c2 = vm.DataModel as ICustomizableItem;
                    if (c2 != null && c2.IsCustom)
                        CustomEffectHelper.AddMyEffectToFavorite(vm.DataModel.AssetID.EffectAsset.Type, c2.CustomName);
                    else
                    {
                        IEffectAsset effectAsset = vm.DataModel.AssetID.EffectAsset;
                        if (effectAsset != null)
                            effectAsset.IsFavorite = true;
                    }
                }
            }
        }

        /// <summary>
        /// Inside a timeline the result is true only if every selected item is a TextItemViewModel.
        /// An empty selection leaves ret at true. With no timeline ancestor the base implementation
        /// decides.
        /// </summary>
        protected override bool CanAddToFavorites()
        {
            TimelineViewModel currentTimeline = FindParent<TimelineViewModel>();
            if (currentTimeline != null)
            {
                bool ret = true;
                foreach (VisualItemViewModel vm in currentTimeline.SelectItems)
                {
                    if (!(vm is TextItemViewModel))
                    {
                        ret = false;
                        break;
                    }
                }

                return ret;
            }
            return base.CanAddToFavorites();
        }
    }
}
