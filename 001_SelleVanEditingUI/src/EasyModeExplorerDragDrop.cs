using System.Collections.Generic;
using System.Windows;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Adds files dragged from the file explorer, or passed in directly, to the end of the easy
    /// mode's storyboard, as one undo step.
    /// </summary>
    class EasyModeExplorerDragDrop : ExplorerDragDrop
    {
        private readonly EasyModeViewModel _easyMode;
        private readonly List<VisualItem> _added = new List<VisualItem>();

        public EasyModeExplorerDragDrop(FrameworkElement easyModeUI, ViewModeBase easyModeViewModel)
        {
            _easyMode = easyModeViewModel as EasyModeViewModel;
        }

        public override void OnDrop(DragEventArgs e)
        {
            DropFiles(DragDropHelper.GetDragFiles(e, true));
            base.OnDrop(e);
        }

        public override void OnDrop(PreAddedFilesArgs args)
        {
            DropFiles(args.FileList);
            base.OnDrop(args);
        }

        private void DropFiles(string[] fileNames)
        {
            if (_easyMode == null || _easyMode.VideoTrack == null || fileNames == null || fileNames.Length == 0)
            {
                return;
            }
            _added.Clear();
            // The first clips set the timeline before any item is made at the current setting.
            List<AssetId> assets = new List<AssetId>();
            foreach (string fileName in fileNames)
            {
                AssetId assetId = LibraryHelper.GetMediaAssetSwiftly(fileName);
                if (assetId != null)
                {
                    assets.Add(assetId);
                }
            }
            TimelineSettingHelper.CheckTimelineSettingFirstTime(assets, false, false, false, false);
            TimelineSettingHelper.CheckLimitedTLSettingFirstTime(assets);
            _easyMode.UndoHistory.Start("Drop files from explorer to storyboard", EditingViewSolution.OnTimelineChanged);
            AddDroppedFiles(fileNames);
            _easyMode.UndoHistory.Commit();
        }

        protected override void AddToTimeline(AssetId assetId)
        {
            base.AddToTimeline(assetId);
            VisualItem item = TimelineHelper.CreateVisualItemFromAssetID(assetId);
            if (item != null)
            {
                _added.Add(item);
            }
        }

        /// <summary>
        /// The dropped clips go after the last clip of the storyboard, in drop order.
        /// </summary>
        protected override void AddCompleted()
        {
            base.AddCompleted();
            if (_added.Count > 0)
            {
                _easyMode.VideoTrack.InsertItems(new List<VisualItem>(_added), _easyMode.VideoTrack.GetEndTimeWithoutText(), TrackOperateMode.Insert);
            }
            _added.Clear();
        }
    }
}
