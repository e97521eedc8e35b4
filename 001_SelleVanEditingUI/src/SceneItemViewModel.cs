/*
 * Timeline view model for a scene clip. It reads its first, last and serial frames straight from
 * the underlying video track item, builds the clip's right-click menu, and refreshes thumbnails
 * when the clip's left offset changes.
 */
using System;
using SelleVan.Common;
using SelleVan.Editing;
using System.Collections.ObjectModel;
using System.Windows;
using SelleVan.Assets.Interface;
using System.Windows.Controls;
using System.Windows.Shell;


namespace SelleVan.EditingUI
{
    #region SceneItemViewModel
    public class SceneItemViewModel :  SourceItemViewModel
    {
        #region Constructor

        public SceneItemViewModel(SceneItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
        }

        #endregion Constructor
        #region Properties

        /// <summary>
        /// The model is cast with `as`, so it must implement `IVideoTrackItem`; otherwise these
        /// getters throw a null reference.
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
        #endregion
        #region Overrides

        /// <summary>
        /// Adds nothing to the base clean-up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Entries appear in the order they are added; a null entry is placed between groups of
        /// commands.
        /// </summary>
        protected override void InitContextMenu()
        {
            // The link and show-keyframe entries are kept in fields, unlike the other entries,
            // which are only added to the list.
            _linkedMenuItem = new MenuItemSource(
                                SourceItemViewModel.UnlinkCommandContent,
                                this.ILinkItemCommand,false);
            MenuActions.Add(_linkedMenuItem);

            _showKeyframeMenuItem = new MenuItemSource(
                VisualItemViewModel.ClipMenuStringHideEffectTrack,
                this.IShowKeyframeCommand, false);
            MenuActions.Add(_showKeyframeMenuItem);
            MenuActions.Add(new MenuItemSource(
                VisualItemViewModel.ClipMenuStringDeleteAllEffects,
                TimelineCommands.DelecteAllEffectsCommand,false));
            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringCut, TimelineCommands.CutItemsCommand, false));
            MenuActions.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringCopy, TimelineCommands.CopyItemsCommand, false));
            MenuActions.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringPaste, this.IPasteItemsCommand, false));
            MenuActions.Add(null);
            MenuActions.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringDelete, TimelineCommands.DeleteItemsCommand, false));
            // Delete and Delete-and-close-gap share one command and differ only in the
            // `TrackOperateMode.CloseGap` argument.
            MenuActions.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringDeleteAndCloseGap, TimelineCommands.DeleteItemsCommand, TrackOperateMode.CloseGap, false));

            // The marker entry has no command of its own; its sub-items carry the marker actions
            // on this clip.
            MenuItemSource markerSource = new MenuItemSource(
                                        VisualItemViewModel.ClipMenuStringClipMarker, null, false);
            markerSource.Items.Add(new ClipMarkerMenuItemSource(
                                                VisualItemViewModel.ClipMenuStringSetMarker, this.ISetClipMarkerCommand, null));
            markerSource.Items.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringPreviousMarker, this.IPreviousClipMarkerCommand, false));
            markerSource.Items.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringNextMarker, this.INextClipMarkerCommand, false));
            markerSource.Items.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringDeleteMarker, this.IDeleteClipMarkerCommand, false));
            markerSource.Items.Add(new MenuItemSource(VisualItemViewModel.ClipMenuStringDeleteAllMarkers, this.IDeleteAllClipMarkersCommand, false));

            MenuActions.Add(markerSource);

          

            // The label entry takes the colour-picker form and sends the chosen colour to the
            // change-label command.
            ColorMenuItemSource labelSource = new ColorMenuItemSource(
                                                                VisualItemViewModel.ClipMenuStringLabel,
                                                                    this.IChangeLabelCommand);
            MenuActions.Add(labelSource);
        }

        protected override void OnModelPropertyChanged(string name)
        {
            base.OnModelPropertyChanged(name);
            // Only a LeftOffset change triggers the thumbnail refresh; every other property name
            // goes to the base handler alone.
            if (string.Equals(name, "LeftOffset"))
            {
                this.ItemEventHelper.UpdateThumbnails();
            }
        }
        #endregion Overrides

    }
    #endregion
}
