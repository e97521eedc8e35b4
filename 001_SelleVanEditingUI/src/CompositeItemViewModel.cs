/*
 * Presents a composite (nested) timeline item in the editing tree. Its tooltip depends on whether
 * the item, or its first nested child, is a frame group. Its frame thumbnails are read through the
 * model's video-track interface. It builds a context menu of ungroup, link, effect, delete, marker
 * and label actions, and a double-click publishes an enter-pip action for the model. Thumbnails
 * are refreshed when the model reports a "ChildReplaceUpdate" property change.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Assets.Interface;
using System.Windows.Threading;
using System.Drawing.Printing;

namespace SelleVan.EditingUI
{
    public sealed class CompositeItemViewModel : SourceItemViewModel
    {
        #region Constructors

        public CompositeItemViewModel(CompositeItem item, TreeViewItemViewModel parent) : base(item, parent)
        {

        }

        public string ToolTip
        {
            get
            {
                // Frame-grouped items get the placeholder-theme tip, and so do composites whose
                // first nested item is a frame-grouped visual. An empty NestedItems gives null
                // from FirstOrDefault, which fails the pattern match, so the item falls through to
                // the nested-object tip.
                if (DataModel.GroupType == ItemGroupType.Frame)
                    return NVResources.Strings.PlaceHoldThemeTips;
                else if (DataModel is CompositeItem nestedItem)
                {

                    if (nestedItem.NestedItems.FirstOrDefault() is VisualItem visual && visual.GroupType == ItemGroupType.Frame)
                        return NVResources.Strings.PlaceHoldThemeTips;
                }
                return NVResources.Strings.NestedObjectToolTip;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The thumbnail is the model's first frame, read through IVideoTrackItem in the same way
        /// as LastFrame and SerialFrames.
        /// </summary>
        public override FrameSource ThumbnailSource => this.FirstFrame;

        public FrameSource FirstFrame => (_model as IVideoTrackItem).FirstFrame;

        public FrameSource LastFrame => (_model as IVideoTrackItem).LastFrame;


        public ObservableCollection<FrameSource> SerialFrames => (_model as IVideoTrackItem).SerialFrames;


        /// <summary>
        /// string.Equals compares ordinally and case-sensitively, so only an exact match with the
        /// SceneContent resource string counts as scene content.
        /// </summary>
        public bool IsSceneContent { get => AutomationId.Equals(NVResources.Strings.SceneContent); }

        #endregion

        protected override void OnLoaded(object sender)
        {
            base.OnLoaded(sender);
        }

        protected override void OnUnLoaded(object sender)
        {
            base.OnUnLoaded(sender);
        }

        #region Overrides

        #region protected override Methods
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        protected override void InitContextMenu()
        {
            MenuActions.Add(new MenuItemSource(
                 NVResources.Strings.GetString("EditingUI.UnGroupPip"),
                 TimelineCommands.UnGroupCommand, DataModel));
            // Unlike the other entries, the link item is also kept in _linkedMenuItem; its text
            // and command come from the base class.
            _linkedMenuItem = new MenuItemSource(UnlinkCommandContent, ILinkItemCommand);
            MenuActions.Add(_linkedMenuItem);

            // Delete effects
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAllEffects, TimelineCommands.DelecteAllEffectsCommand));

            // Delete and close gap
            MenuActions.Add(null);
            // Both delete entries use DeleteItemsCommand, and the second passes
            // TrackOperateMode.Ripple as its parameter. That argument alone separates
            // delete-and-close-gap from a plain delete.
            MenuActions.Add(new MenuItemSource(ClipMenuStringDelete, TimelineCommands.DeleteItemsCommand));
            MenuActions.Add(new MenuItemSource(ClipMenuStringDeleteAndCloseGap, TimelineCommands.DeleteItemsCommand, TrackOperateMode.Ripple));

            // clip marker
            var clipMarkers = new MenuItemSource(ClipMenuStringClipMarker, null);
            // The parent marker entry has a null command and acts only as a submenu for these five
            // actions. Only the set-marker action uses ClipMarkerMenuItemSource; the others are
            // plain MenuItemSource.
            clipMarkers.Items.Add(new ClipMarkerMenuItemSource(ClipMenuStringSetMarker, ISetClipMarkerCommand));
            clipMarkers.Items.Add(new MenuItemSource(ClipMenuStringPreviousMarker, IPreviousClipMarkerCommand));
            clipMarkers.Items.Add(new MenuItemSource(ClipMenuStringNextMarker, INextClipMarkerCommand));
            clipMarkers.Items.Add(new MenuItemSource(ClipMenuStringDeleteMarker, IDeleteClipMarkerCommand));
            clipMarkers.Items.Add(new MenuItemSource(ClipMenuStringDeleteAllMarkers, IDeleteAllClipMarkersCommand));
            MenuActions.Add(clipMarkers);

            ColorMenuItemSource labelMenu = new ColorMenuItemSource(ClipMenuStringLabel, IChangeLabelCommand);
            MenuActions.Add(labelMenu);

        }
        #endregion

        protected override void OnMouseDoubleClicked(object sender)
        {
            // Entering the pip is not done here; an ItemActionEventArgs carrying
            // ItemAction.EnterPip and the data model is published through the solution's event
            // aggregator.
            EditingSolution.GetEvent<ItemActionEvent>().Publish(
                    new ItemActionEventArgs(ItemAction.EnterPip, DataModel));
        }

        protected override void OnModelPropertyChanged(string name)
        {
            base.OnModelPropertyChanged(name);

            // Base handling runs first; only the exact name "ChildReplaceUpdate" then triggers
            // thumbnail regeneration through ItemEventHelper.
            if (string.Equals("ChildReplaceUpdate", name))
                this.ItemEventHelper.UpdateThumbnails();
        }
        
        #endregion
    }
}
