/*
 * Filters Windows Explorer drags on an expanded timeline and forwards the rest to an explorer
 * handler for the current movie mode. DragEnter sets _isAllowed to false only when every dragged
 * file has an audio extension, and DragOver, DragLeave and Drop consult it. The handler is created
 * on demand, replaced when the movie mode changes, and dropped after leave or drop so each drag
 * starts fresh. Drags not from Explorer are passed over.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using SelleVan.Common;
using SelleVan.Movie.Interface;
using SelleVan.Assets.Interface;
using IMovieItem = SelleVan.Movie.Interface.IMovieItem;
namespace SelleVan.EditingUI
{
    public class ExpandedTimelineDragDrop : IDragDropHandler
    {
        private IExplorerDragDrop _explorerDragDrop;
        /// <summary>
        /// Discards a cached handler whose type no longer matches the mode, then builds one through
        /// the factory with no UI element and limits it to video and image assets.
        /// </summary>
        private IExplorerDragDrop ExplorerDragDrop
        {
            get
            {
                if (_explorerDragDrop != null)
                {
                    if ((EditingViewSolution.CurrentMovieMode == MovieMode.EasyMode && !(_explorerDragDrop is EasyModeExplorerDragDrop)) ||
                        (EditingViewSolution.CurrentMovieMode == MovieMode.AdvanceMode && !(_explorerDragDrop is TimelineExplorerDragDrop)))
                    {
                        _explorerDragDrop = null;
                    }
                }

                if (_explorerDragDrop == null)
                {
                    DragDropFactory.DragDropType type =
                         (EditingViewSolution.CurrentMovieMode == MovieMode.EasyMode)
                         ? DragDropFactory.DragDropType.EasyModeExplorer
                         : DragDropFactory.DragDropType.AdvModeExplorer;

                    _explorerDragDrop = DragDropFactory.Create(type, null, EditingViewSolution.EditViewModel.CurrentViewMode) as IExplorerDragDrop;
                    _explorerDragDrop.SetSupportedTypes(AssetType.Video | AssetType.Image);
                }

                return _explorerDragDrop;
            }

            set
            {
                _explorerDragDrop = value;
            }
        }

        public void OnCancelDragLeave(DragEventArgs e)
        {

        }

        /// <summary>
        /// Compared against the lowercased extension, so "Song.MP3" yields ".mp3" and matches.
        /// </summary>
        private static IList<string> _audioExtentions = new List<string> { ".mp3", ".ac3", ".wav", ".wma", ".m4a", ".nsla", ".ogg" };

        bool _isAllowed = true;
        public void OnDragEnter(object sender, DragEventArgs e)
        {
            // Reset on each enter; non-Explorer drags and drags with no files stay allowed.
            _isAllowed = true;
            if (!DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            string[] dragFiles = DragDropHelper.GetDragFiles(e, true);
            if (dragFiles == null || dragFiles.Count() == 0)
            {
                return;
            }
            // Starts rejected and turns allowed at the first non-audio file: {a.mp3, b.jpg} is
            // allowed, {a.mp3, b.wav} is rejected.
            _isAllowed = false;

            foreach (var file in dragFiles)
            {
                if (!_audioExtentions.Contains(Path.GetExtension(file).ToLower()))
                {
                    _isAllowed = true;
                    break;
                }
            }

            if (!_isAllowed)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            ExplorerDragDrop.OnDragEnter(e);
        }

        public void OnDragLeave(object sender, DragEventArgs e)
        {
            if (!_isAllowed || !DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            ExplorerDragDrop.OnDragLeave(e);
            // Setting null forces the property to build a fresh handler on next access.
            ExplorerDragDrop = null;
        }

        public void OnDragOver(object sender, DragEventArgs e)
        {
            // Rejected audio-only drags get None so the cursor shows the drop is refused.
            if (!_isAllowed)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
            if (!_isAllowed || !DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            ExplorerDragDrop.OnDragOver(e);
        }

        public void OnDrop(object sender, DragEventArgs e)
        {
            if (!_isAllowed || !DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            ExplorerDragDrop.OnDrop(e);
            ExplorerDragDrop = null;
        }
    }
}
