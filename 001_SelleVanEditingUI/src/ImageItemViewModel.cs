/*
 * Adapts an image or graphics clip on the timeline for the editing UI, building on
 * SourceItemViewModel. Its properties read frame, size and aspect data straight from the wrapped
 * model, and several answers change when the model is a group. A group item reports no video
 * content and refuses cut, roll, slip and trim. The context menu is rebuilt each time it opens,
 * from the model's black-bar state, the current selection, license limits and editing
 * configuration. Double-clicking a single clip opens the picture pre-trim dialog when the license
 * allows it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using Ellemex.License;

namespace SelleVan.EditingUI
{
    public class ImageItemViewModel : SourceItemViewModel
    {
        public ImageItemViewModel(ImageItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        { }

        /// <summary>
        /// Reads FirstFrame, LastFrame and SerialFrames from the model viewed as IVideoTrackItem,
        /// so the model must implement that interface for these getters to return a value.
        /// </summary>
        public FrameSource FirstFrame
        {
            get { return (_model as IVideoTrackItem).FirstFrame; }
        }

        public FrameSource LastFrame
        {
            get { return (_model as IVideoTrackItem).LastFrame; }
        }

        public ObservableCollection<FrameSource> SerialFrames
        {
            get { return (_model as IVideoTrackItem).SerialFrames; }
        }

        /// <summary>
        /// A group always counts as non-video. Any other item is judged by TimelineHelper from its
        /// DataModel.
        /// </summary>
        internal override bool IsVideoContent
        {
            get
            {
                if (_model.GroupType == ItemGroupType.Group)
                {
                    return false;
                }
                return TimelineHelper.IsVideoContent(DataModel);
            }
        }

        /// <summary>
        /// Width, Height and AspectRatio read from the model cast to ImageItem.
        /// </summary>
        public int Width
        {
            get
            {
                return (_model as ImageItem).Width;
            }
        }

        public int Height
        {
            get { return (_model as ImageItem).Height; }
        }

        public AspectRatio AspectRatio
        {
            get { return (_model as ImageItem).AspectRatio; }
        }

        /// <summary>
        /// CanCut, CanRoll, CanSlip and CanTrim share one rule: false for a group and true for any
        /// other item.
        /// </summary>
        public override Boolean CanCut
        {
            get
            {
                if (_model.GroupType == ItemGroupType.Group)
                {
                    return false;
                }
                return true;
            }
        }

        public override Boolean CanRoll
        {
            get
            {
                if (_model.GroupType == ItemGroupType.Group)
                {
                    return false;
                }
                return true;
            }
        }

        public override Boolean CanSlip
        {
            get
            {
                if (_model.GroupType == ItemGroupType.Group)
                {
                    return false;
                }
                return true;
            }
        }

        public override Boolean CanTrim
        {
            get
            {
                if (_model.GroupType == ItemGroupType.Group)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True only when the data model's asset type is GraphicsItem.
        /// </summary>
        public Boolean IsGraphicsObject
        {
            get
            {
                return this.DataModel.AssetType == AssetType.GraphicsItem;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Appends entries to MenuActions in display order and never clears the list itself;
        /// ContextMenu_Opened does the clearing.
        /// </summary>
        protected override void InitContextMenu()
        {
            // A source item that already has a pillar-box effect gets only the undo entry.
            // Anything else gets a parent entry with three children.
            if (_model is SourceItem && (_model as SourceItem).IsExistPillarBoxEffect)
            {
                MenuActions.Add(new MenuItemSource(ClipMenuStringUndoRidBlackBars, TimelineCommands.UndoRidBlackBarsCommand, _model));
            }
            else
            {
                MenuItemSource ridBlackBarsMenuItem = new MenuItemSource(ClipMenuStringRidBlackBars, TimelineCommands.RidBlackBarsMasterCommand, _model);
                ridBlackBarsMenuItem.Items.Add(new MenuItemSource(ClipMenuRemoveFromThisClipOnly, TimelineCommands.RidBlackBarsCommand, _model));
                // Unlike the entry above, this child gets no model argument because it targets
                // every clip.
                ridBlackBarsMenuItem.Items.Add(new MenuItemSource(ClipMenuRemoveFromAllClips, TimelineCommands.RidBlackBarsForAllClipsCommand));

                // The check state of the last child mirrors the current auto-remove setting in the
                // editing configuration.
                Boolean isChecked = EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar;
                ridBlackBarsMenuItem.Items.Add(new CheckableMenuItemSource(ClipMenuApplyToNewlyAddedClips, TimelineCommands.RidBlackBarsForApplyNewClipsCommand,
                    true, isChecked));
                MenuActions.Add(ridBlackBarsMenuItem);
            }

            // Photo snap is offered only when every selected item is an ImageItemViewModel. One
            // item of another type hides it. An empty but non-null selection still shows it,
            // because the loop never clears the flag.
            if (EditingViewSolution.EditViewModel.CurrentTimeline.SelectItems != null)
            {
                Boolean isCanShowPhotoSnapMenuItem = true;
                foreach (VisualItemViewModel vItemVM in EditingViewSolution.EditViewModel.CurrentTimeline.SelectItems)
                {
                    if (!(vItemVM is ImageItemViewModel))
                    {
                        isCanShowPhotoSnapMenuItem = false;
                        break;
                    }
                }

                if (isCanShowPhotoSnapMenuItem)
                {
                    MenuActions.Add(new MenuItemSource(ClipMenuStringPhotoSnap, TimelineCommands.PhotoSnapCommand, _model));
                }
            }

            MenuActions.Add(new MenuItemSource(ClipMenuStringTrim, TimelineCommands.PreTrimCommand, _model));

            // The entry is skipped only when both hold. A group with IsRidBlackEdge true gets no
            // set-duration entry, while a group without it, or any non-group item, still does.
            if (GroupType != ItemGroupType.Group || !IsRidBlackEdge)
            {
                MenuActions.Add(new MenuItemSource(ClipMenuStringSetDuration, GeneralCommands.OpenTimeStretchCommand));
            }
            // The third argument is the license helper's answer for the BeatDetection limitation.
            MenuActions.Add(new MenuItemSource(Strings.EditingUIBeatDetectReadjust, TimelineCommands.ReadjustToRhythmCommand, LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.BeatDetection)));

            // A null entry placed between groups of menu items. The same is done further down.
            MenuActions.Add(null);
            if (GroupType == ItemGroupType.Group)
            {
                MenuActions.Add(new MenuItemSource(Strings.GetString("EditingUI.UnGroupPip"), TimelineCommands.UnGroupCommand, _model));
            }


            // Kept in fields as well as in the list, so the link and effect-track entries stay
            // reachable after the menu is built.
            _linkedMenuItem = new MenuItemSource(UnlinkCommandContent, ILinkItemCommand);
            MenuActions.Add(_linkedMenuItem);

            _showKeyframeMenuItem = new MenuItemSource(ClipMenuStringHideEffectTrack, IShowKeyframeCommand);
            MenuActions.Add(_showKeyframeMenuItem);
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAllEffects, TimelineCommands.DelecteAllEffectsCommand));


            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(ClipMenuStringCut, TimelineCommands.CutItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringCopy, TimelineCommands.CopyItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringPaste, IPasteItemsCommand));
            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(ClipMenuStringDelete, TimelineCommands.DeleteItemsCommand));
            // Uses the same delete command as the entry above but passes TrackOperateMode.Replace
            // as its parameter.
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAndCloseGap, TimelineCommands.DeleteItemsCommand, TrackOperateMode.Replace));

            MenuItemSource clipMarkerMenuItem = new MenuItemSource(ClipMenuStringClipMarker);
            clipMarkerMenuItem.Items.Add(new ClipMarkerMenuItemSource(ClipMenuStringSetMarker, ISetClipMarkerCommand));
            clipMarkerMenuItem.Items.Add(new MenuItemSource(ClipMenuStringPreviousMarker, IPreviousClipMarkerCommand));
            clipMarkerMenuItem.Items.Add(new MenuItemSource(ClipMenuStringNextMarker, INextClipMarkerCommand));
            clipMarkerMenuItem.Items.Add(new MenuItemSource(ClipMenuStringDeleteMarker, IDeleteClipMarkerCommand));
            clipMarkerMenuItem.Items.Add(new MenuItemSource(ClipMenuStringDeleteAllMarkers, IDeleteAllClipMarkersCommand));
            MenuActions.Add(clipMarkerMenuItem);

            ColorMenuItemSource labelMenuItem = new ColorMenuItemSource(ClipMenuStringLabel, IChangeLabelCommand);
            MenuActions.Add(labelMenuItem);
        }

        /// <summary>
        /// Groups ignore double-clicks. For a single clip, a PreTrim license value of zero or less
        /// returns without showing the dialog.
        /// </summary>
        protected override void OnMouseDoubleClicked(Object sender)
        {
            if (GroupType != ItemGroupType.Group)
            {
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.PreTrim) <= 0)
                {
                    return;
                }
                PreTrimHelper.ShowPreTrimDlg(_model, PreTrimType.Picture, PreTrimPlace.Timeline);
            }
        }

        protected override void ContextMenu_Opened(Object sender, RoutedEventArgs e)
        {
            // Clearing first matters because InitContextMenu only appends. Without it, entries
            // from an earlier opening could pile up if the base rebuilds the menu.
            MenuActions.Clear();
            base.ContextMenu_Opened(sender, e);
            // Makes the readjust-to-rhythm command re-evaluate whether it can run, so its menu
            // entry reflects the current state when the menu appears.
            TimelineCommands.ReadjustToRhythmCommand.RaiseCanExecuteChanged();
        }
    }
}
