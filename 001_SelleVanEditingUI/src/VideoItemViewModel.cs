/*
 * Wraps a video clip on the timeline for display and editing. Thumbnail frames come from the model
 * as an IVideoTrackItem, and width, height and aspect ratio come from the media asset behind the
 * model's asset ID. Items in a picture-in-picture group are refused cut, roll, slip, trim and
 * double-click pre-trim, and are not counted as video content. The context menu list is cleared
 * each time the menu opens, before the base handler runs. A change to the model's LeftOffset
 * refreshes the thumbnails.
 */
using Ellemex.License;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// View model of VideoItem in timeline.
    /// </summary>
    public class VideoItemViewModel : AVFileItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VideoItemViewModel"/> class.
        /// </summary>
        /// <param name="item">The item.</param>
        public VideoItemViewModel(VideoItem item, TreeViewItemViewModel parent)
            :
            base(item, parent)
        { }

        /// <summary>
        /// Gets thumbnail source for track control.
        /// Value is FirstFrame.
        /// </summary>
        /// <value>The thumbnail source for track control.</value>
        public override FrameSource ThumbnailSource
        {
            // The track control's thumbnail is the clip's first frame, not its last frame or the
            // serial frames.
            get { return this.FirstFrame; }
        }

        /// <summary>
        /// Gets the first frame for track control thumbnails showing.
        /// </summary>
        /// <value>The first frame.</value>
        public FrameSource FirstFrame
        {
            // Precondition: the model must implement IVideoTrackItem. With the as-cast, any other
            // model gives null here, and the member access then throws.
            get { return (this._model as IVideoTrackItem).FirstFrame; }
        }

        /// <summary>
        /// Gets the last frame for track control thumbnails showing.
        /// </summary>
        /// <value>The last frame.</value>
        public FrameSource LastFrame
        {
            // Reads through the same IVideoTrackItem cast as FirstFrame, so it has the same
            // precondition.
            get { return (this._model as IVideoTrackItem).LastFrame; }
        }

        /// <summary>
        /// Gets the serial frames for track control thumbnails showing.
        /// </summary>
        /// <value>The serial frames.</value>
        public ObservableCollection<FrameSource> SerialFrames
        {
            // Returns the model's own collection rather than a copy, so the view sees the model's
            // additions and removals as they happen.
            get { return (this._model as IVideoTrackItem).SerialFrames; }
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public int Width
        {
            get
            {
                IMediaAsset mediaAsset = this._model.AssetID.MediaAsset;
                // Falls back to 1, not 0, when no media asset is resolved. For example, Width /
                // Height then evaluates to 1 / 1 instead of dividing by zero.
                return mediaAsset == null ? 1 : mediaAsset.Resolution.Width;
            }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public int Height
        {
            get
            {
                IMediaAsset mediaAsset = this._model.AssetID.MediaAsset;
                // Uses the same fallback of 1 as Width, so a missing asset reports a 1 by 1
                // source.
                return mediaAsset == null ? 1 : mediaAsset.Resolution.Height;
            }
        }

        /// <summary>
        /// Gets the aspect ratio of the source video.
        /// </summary>
        /// <value>The aspect ratio.</value>
        public AspectRatio AspectRatio
        {
            get
            {
                IMediaAsset mediaAsset = this._model.AssetID.MediaAsset;
                // With no asset the ratio is Unknown. Otherwise the asset's own ratio is converted
                // with ToAspectRatio.
                return mediaAsset == null ? AspectRatio.Unknown : mediaAsset.AspectRatio.ToAspectRatio();
            }
        }

        internal override bool IsVideoContent
        {
            get
            {
                // A PiP item is never reported as video content, whatever TimelineHelper would say
                // about its data model.
                if (this._model.GroupType == ItemGroupType.Pip)
                {
                    return false;
                }
                // For any other group type, TimelineHelper decides from the data model.
                return TimelineHelper.IsVideoContent(this.DataModel);
            }
        }

        /// <summary>
        /// Check if cut operation works on item.
        /// </summary>
        /// <value>
        ///   <c>true</c> if cut is performed on the item; otherwise, <c>false</c>.
        /// </value>
        public override bool CanCut
        {
            get
            {
                // Cut, roll, slip and trim share one rule: they are refused only when the item
                // belongs to a PiP group, and allowed for every other group type.
                if (this._model.GroupType == ItemGroupType.Pip)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Check if roll operation works on item.
        /// </summary>
        /// <value>
        ///   <c>true</c> if roll is performed on the item; otherwise, <c>false</c>.
        /// </value>
        public override bool CanRoll
        {
            get
            {
                // Same PiP rule as CanCut.
                if (this._model.GroupType == ItemGroupType.Pip)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Check if slip operation works on item.
        /// </summary>
        /// <value>
        ///   <c>true</c> if slip is performed on the item; otherwise, <c>false</c>.
        /// </value>
        public override bool CanSlip
        {
            get
            {
                // Same PiP rule as CanCut.
                if (this._model.GroupType == ItemGroupType.Pip)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Check if trim operation works on item.
        /// </summary>
        /// <value>
        ///   <c>true</c> if trim is performed on the item; otherwise, <c>false</c>.
        /// </value>
        public override bool CanTrim
        {
            get
            {
                // Same PiP rule as CanCut.
                if (this._model.GroupType == ItemGroupType.Pip)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Double-clicking a PiP item does nothing. Any other item opens the video pre-trim dialog
        /// in timeline mode.
        /// </summary>
        protected override void OnMouseDoubleClicked(object sender)
        {
            if (GroupType != ItemGroupType.Pip)
            {
                // A pre-trim license limit of zero or less blocks the dialog silently, with no
                // message.
                if (LicenseHelper.GetLimitationValue(LicenseLimitationId.PreTrim, false, true) <= 0)
                {
                    return;
                }
                PreTrimHelper.ShowPreTrimDlg(this._model, PreTrimType.Video, PreTrimPlace.Timeline);
            }
        }

        protected override void InitContextMenu()
        {
            // The is-check comes before the as-cast, so the cast cannot be null here. With a
            // pillar-box effect present, only the undo entry is offered. Otherwise a submenu with
            // three choices is offered.
            if (this._model is SourceItem && (this._model as SourceItem).IsExistPillarBoxEffect)
            {
                MenuItemSource miUndoRidBlackBar = new MenuItemSource(VisualItemViewModel.ClipMenuStringUndoRidBlackBars, TimelineCommands.UndoRidBlackBarsCommand, this._model, false);
                base.MenuActions.Add(miUndoRidBlackBar);
            }
            else
            {
                MenuItemSource miRidBlackBar = new MenuItemSource(VisualItemViewModel.ClipMenuStringRidBlackBars, TimelineCommands.RidBlackBarsMasterCommand, this._model, false);
                miRidBlackBar.Items.Add(new MenuItemSource(VisualItemViewModel.ClipMenuRemoveFromThisClipOnly, TimelineCommands.RidBlackBarsCommand, this._model, false));
                // Unlike the this-clip entry, the all-clips entry is given no model argument.
                miRidBlackBar.Items.Add(new MenuItemSource(VisualItemViewModel.ClipMenuRemoveFromAllClips, TimelineCommands.RidBlackBarsForAllClipsCommand, false));
                bool autoRemove = EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar;
                // The check state is read from the configuration while the menu is being built, so
                // it shows the setting as it was when the menu was last opened.
                miRidBlackBar.Items.Add(new CheckableMenuItemSource(VisualItemViewModel.ClipMenuApplyToNewlyAddedClips, TimelineCommands.RidBlackBarsForApplyNewClipsCommand, true, autoRemove));
                base.MenuActions.Add(miRidBlackBar);
            }

            MenuItemSource miTrim = new MenuItemSource(VisualItemViewModel.ClipMenuStringTrim, TimelineCommands.PreTrimCommand, this._model, false);
            base.MenuActions.Add(miTrim);

            // All four conditions must hold for the entry to appear: DX11 support, a 64-bit OS, an
            // OS major version of at least 10, and a nonzero global license value. For example, a
            // 64-bit OS with major version 6 omits it.
            if (EditingViewSolution.EditViewModel.IsDX11Support && Environment.Is64BitOperatingSystem && Environment.OSVersion.Version.Major >= 10 && LicenseHelper.GetLimitationGlobalValue(LicenseLimitationId.MotionTracker, false) != 0)
            {
                // The last argument asks for an upgrade icon when the license calls for one.
                MenuItemSource missionTracker = new MenuItemSource(Strings.EditingUIMotionTracker, TimelineCommands.MotionTrackerCommand, this._model, LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.MotionTracker));
                base.MenuActions.Add(missionTracker);
            }

            // This entry is added for every item. Its enabled state is refreshed in
            // ContextMenu_Opened.
            MenuItemSource miBeatDetectReadjust = new MenuItemSource(Strings.EditingUIBeatDetectReadjust, TimelineCommands.ReadjustToRhythmCommand, LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.BeatDetection));
            base.MenuActions.Add(miBeatDetectReadjust);

            // A null entry is added between command groups, here and at two later points.
            base.MenuActions.Add(null);

            if (GroupType == ItemGroupType.Pip)
            {
                // Ungrouping is only offered to PiP items.
                MenuItemSource miUnGroupPip = new MenuItemSource(Strings.GetString("EditingUI.UnGroupPip"), TimelineCommands.UnGroupCommand, this._model, false);
                base.MenuActions.Add(miUnGroupPip);
            }

            if (this.CanUnlinkItems())
            {
                // Kept in a field, unlike most entries. It is disabled while the item belongs to a
                // rid-black-edge group.
                this._linkedMenuItem = new MenuItemSource(SourceItemViewModel.UnlinkCommandContent, base.ILinkItemCommand, false);
                this._linkedMenuItem.IsEnabled = !base.IsGroupForRidBlackEdge;
                base.MenuActions.Add(this._linkedMenuItem);
            }

            // Also kept in a field. Its starting label is the hide-effect-track string.
            this._showKeyframeMenuItem = new MenuItemSource(VisualItemViewModel.ClipMenuStringHideEffectTrack, base.IShowKeyframeCommand, false);
            base.MenuActions.Add(this._showKeyframeMenuItem);

            MenuItemSource miDeleteAllEffects = new MenuItemSource(VisualItemViewModel.ClipMenuStringDeleteAllEffects, TimelineCommands.DelecteAllEffectsCommand, false);
            base.MenuActions.Add(miDeleteAllEffects);

            // Has no command of its own; it only holds the three detection entries below.
            MenuItemSource miDetect = new MenuItemSource(VisualItemViewModel.ClipMenuStringDetect, null, false);
            
            MenuItemSource miScene = new MenuItemSource(VisualItemViewModel.ClipMenuStringScene, GeneralCommands.OpenSceneDetectionCommand, false);
            miDetect.Items.Add(miScene);

            MenuItemSource miAd = new MenuItemSource(VisualItemViewModel.ClipMenuStringAdSpotter, GeneralCommands.OpenCommercialDetectionCommand, false);
            miDetect.Items.Add(miAd);

            MenuItemSource miMusic = new MenuItemSource(VisualItemViewModel.ClipMenuStringMusicGrabber, GeneralCommands.OpenMusicDetectionCommand, false);
            miDetect.Items.Add(miMusic);

            base.MenuActions.Add(miDetect);
            
            base.MenuActions.Add(null);

            MenuItemSource miCut = new MenuItemSource(VisualItemViewModel.ClipMenuStringCut, TimelineCommands.CutItemsCommand, false);
            base.MenuActions.Add(miCut);

            MenuItemSource miCopy = new MenuItemSource(VisualItemViewModel.ClipMenuStringCopy, TimelineCommands.CopyItemsCommand, false);
            base.MenuActions.Add(miCopy);

            MenuItemSource miPaste = new MenuItemSource(VisualItemViewModel.ClipMenuStringPaste, base.IPasteItemsCommand, false);
            base.MenuActions.Add(miPaste);

            base.MenuActions.Add(null);

            MenuItemSource miDelete = new MenuItemSource(VisualItemViewModel.ClipMenuStringDelete, TimelineCommands.DeleteItemsCommand, false);
            base.MenuActions.Add(miDelete);

            // Uses the same command as Delete, but with Ripple mode, which is what separates
            // delete-and-close-gap from plain delete.
            MenuItemSource miDeleteAndCloseGap = new MenuItemSource(VisualItemViewModel.ClipMenuStringDeleteAndCloseGap, TimelineCommands.DeleteItemsCommand, TrackOperateMode.Ripple, false);
            base.MenuActions.Add(miDeleteAndCloseGap);

            // Has no command of its own; it only groups the clip marker commands.
            MenuItemSource miClipMarker = new MenuItemSource(VisualItemViewModel.ClipMenuStringClipMarker, null, false);

            // The set-marker entry is a ClipMarkerMenuItemSource given null as its third argument.
            miClipMarker.Items.Add(new ClipMarkerMenuItemSource(VisualItemViewModel.ClipMenuStringSetMarker, base.ISetClipMarkerCommand, null));

            MenuItemSource miPreviousMarker = new MenuItemSource(VisualItemViewModel.ClipMenuStringPreviousMarker, base.IPreviousClipMarkerCommand, false);
            miClipMarker.Items.Add(miPreviousMarker);

            MenuItemSource miNextMarker = new MenuItemSource(VisualItemViewModel.ClipMenuStringNextMarker, base.INextClipMarkerCommand, false);
            miClipMarker.Items.Add(miNextMarker);

            MenuItemSource miDeleteMarker = new MenuItemSource(VisualItemViewModel.ClipMenuStringDeleteMarker, base.IDeleteClipMarkerCommand, false);
            miClipMarker.Items.Add(miDeleteMarker);

            MenuItemSource miDeleteAllMarkers = new MenuItemSource(VisualItemViewModel.ClipMenuStringDeleteAllMarkers, base.IDeleteAllClipMarkersCommand, false);
            miClipMarker.Items.Add(miDeleteAllMarkers);

            base.MenuActions.Add(miClipMarker);

            // The label entry is a ColorMenuItemSource with a null third argument.
            ColorMenuItemSource miLabel = new ColorMenuItemSource(VisualItemViewModel.ClipMenuStringLabel, base.IChangeLabelCommand, null);
            base.MenuActions.Add(miLabel);
        }

        protected override void OnModelPropertyChanged(string name)
        {
            // The base handler runs first, then this class's own reaction.
            base.OnModelPropertyChanged(name);

            // nameof yields "LeftOffset", so only that property name refreshes the thumbnails.
            if (string.Equals(name, nameof(this._model.LeftOffset)))
            {
                this.ItemEventHelper.UpdateThumbnails();
            }
        }

        protected override void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Clearing first means the menu starts empty on every opening, so entries from an
            // earlier opening are not kept.
            this.MenuActions.Clear();
            base.ContextMenu_Opened(sender, e);
            // Re-queries whether the beat readjust command can run, so that menu entry's enabled
            // state is current each time.
            TimelineCommands.ReadjustToRhythmCommand.RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            // Adds nothing; disposal is left entirely to the base class.
            base.Dispose(disposing);
        }
    }
}
