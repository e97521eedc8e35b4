/*
 * Handles dragging library assets onto the easy-mode video track. One target, the track's empty
 * video item, is fetched on enter or over and cached in _targetVideoItem until drop or leave
 * clears it. The item is highlighted while the pointer is inside the track element and the item
 * accepts the drop. Copy signals an accepted drop and Link everything else. Drop forwards to the
 * item with DragStatus.NewInsert, then clears the highlight and the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
    public class EasyModeAssetDragDrop : IAssetDragDrop
    {
        /// <summary>
        /// Stays set across enter and over events and is reset to null on drop and leave, so the
        /// next drag queries the view model again.
        /// </summary>
        private EasyModeVideoItemViewModel _targetVideoItem;
        /// <summary>
        /// The element named "VideoTrack" inside the easy-mode UI; it stays null when no UI is
        /// given or the name is not found, and then no drop zone is ever valid.
        /// </summary>
        private FrameworkElement _easyModeVideoTrackUI;

        public EasyModeAssetDragDrop(FrameworkElement easyModeUI, ViewModeBase easyModeVM)
        {
            if (easyModeUI != null)
            {
                _easyModeVideoTrackUI = easyModeUI.FindName("VideoTrack") as FrameworkElement;
            }
        }

        #region IAssetDragDrop Members

        public virtual void OnDrop(DragEventArgs e)
        {
            // All three checks must pass for the item to receive the drop; otherwise the drop is
            // ignored but the cleanup below still runs.
            if (IsValidObject(e) && _targetVideoItem != null && IsValidDroppedZone(e))
            {
                _targetVideoItem.OnDrop(e, DragStatus.NewInsert);
            }

            // Cleanup runs whether or not the drop was accepted.
            if (_targetVideoItem != null)
            {
                _targetVideoItem.Highlight(false);
                _targetVideoItem = null;
            }
        }

        public virtual void OnDragEnter(DragEventArgs e)
        {
            if (IsValidObject(e))
            {
                SetTargetVideoItem();

                if (_targetVideoItem != null && IsValidDroppedZone(e))
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    // Rejected drags show Link rather than None, so the cursor is not a "no drop"
                    // sign.
                    e.Effects = DragDropEffects.Link;
                }
            }
            else
            {
                e.Effects = DragDropEffects.Link;
            }

            e.Handled = true;
        }

        public virtual void OnDragOver(DragEventArgs e)
        {
            if (!IsValidObject(e))
            {
                e.Effects = DragDropEffects.Link;
                e.Handled = true;
                return;
            }

            SetTargetVideoItem();

            // The replace tip is published on every drag-over event for a valid asset.
            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.Display,
                new TipMessage(InfoFieldType.Tip, EditViewModel.DragReplaceTip)));

            if (_targetVideoItem != null && IsValidDroppedZone(e))
            {
                _targetVideoItem.Highlight(true);
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                if (_targetVideoItem != null)
                {
                    _targetVideoItem.Highlight(false);
                }

                // Ctrl held during the drag turns on the multi-select checks below.
                bool multiSelectMode = (e.KeyStates & DragDropKeyStates.ControlKey) > 0;
                if (multiSelectMode)
                {
                    List<DraggingItem> dragItems = TimelineHelper.GetDraggingItemFromDataObject(e.Data, multiSelectMode);
                    // Only a single dragged item may go on; no items or more than one ends here
                    // with Link.
                    if (dragItems == null || dragItems.Count > 1)
                    {
                        e.Effects = DragDropEffects.Link;
                        e.Handled = true;
                        return;
                    }
                    // The dragged item must be a video, image, whole music or audio asset.
                    if ((dragItems[0].OriginalType & (AssetType.Video | AssetType.Image | AssetType.WholeMusic | AssetType.Audio)) == 0)
                    {
                        e.Effects = DragDropEffects.Link;
                        e.Handled = true;
                        return;
                    }
                    else if (_targetVideoItem == null ||
                        (_targetVideoItem.AssetType & (AssetType.Video | AssetType.Image | AssetType.WholeMusic | AssetType.Audio)) == 0)
                    {
                        e.Effects = DragDropEffects.Link;
                        e.Handled = true;
                        return;
                    }
                    // A target with a data model must be a still video, media or black video item;
                    // a null DataModel passes this check.
                    if (_targetVideoItem.DataModel != null && _targetVideoItem.DataModel.ItemType != ItemType.ItemStillVideo &&
                        _targetVideoItem.DataModel.ItemType != ItemType.ItemMedia && _targetVideoItem.DataModel.ItemType != ItemType.ItemBlackVideo)
                    {
                        e.Effects = DragDropEffects.Link;
                        e.Handled = true;
                        return;
                    }

                    // The target is marked selected, but the effect is still Link, not Copy.
                    _targetVideoItem.IsSelected = true;
                }

                e.Effects = DragDropEffects.Link;
            }

            e.Handled = true;
        }

        public virtual void OnDragLeave(DragEventArgs e)
        {
            if (_targetVideoItem != null)
            {
                _targetVideoItem.Highlight(false);
                _targetVideoItem = null;
            }

            EditingSolution.GetEvent<InfoFieldEvent>().Publish(new InfoFieldEventArgs(InfoFieldAction.Hide,
                new TipMessage(InfoFieldType.Pop, null)));
        }

        #endregion

        /// <summary>
        /// Queries only when nothing is cached, so the item found on the first event is kept for
        /// the rest of the drag.
        /// </summary>
        private void SetTargetVideoItem()
        {
            if (_targetVideoItem == null)
            {
                EasyModeViewModel vm = EditingViewSolution.EditViewModel.CurrentEasyModel;
                _targetVideoItem = vm.VideoTrack.GetEmptyVideoItem();
            }
        }

        private bool IsValidDroppedZone(DragEventArgs dragArgs)
        {
            if (_easyModeVideoTrackUI == null)
            {
                return false;
            }

            Point pt = dragArgs.GetPosition(_easyModeVideoTrackUI);
            // Bounds are inclusive: for a 400-wide element, X from 0 to 400 counts as inside; the
            // target item must also accept the position.
            if (pt.X >= 0 && pt.X <= _easyModeVideoTrackUI.ActualWidth &&
                pt.Y >= 0 && pt.Y <= _easyModeVideoTrackUI.ActualHeight &&
                _targetVideoItem != null && _targetVideoItem.IsValidDroppedZone(dragArgs))
            {
                return true;
            }

            return false;
        }

        private bool IsValidObject(DragEventArgs dragArgs)
        {
            // Only the first asset's type is tested against ItemContents; a missing or empty asset
            // list is rejected.
            DragAssets assets = dragArgs.Data.GetData(typeof(DragAssets)) as DragAssets;
            if (assets != null)
            {
                var assetIDs = assets.Assets;
                if (assetIDs != null && assetIDs.Count > 0)
                {
                    if ((assetIDs[0].Type & (AssetType.ItemContents)) != 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
