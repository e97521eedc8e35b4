using System;
using System.IO;
using System.Linq;
using System.Windows;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Base of the drops of files from the file explorer: takes the files of the supported asset
    /// types into the movie's library and hands each asset to the view, in drop order.
    /// </summary>
    abstract class ExplorerDragDrop : IExplorerDragDrop
    {
        private AssetType _supportedTypes = AssetType.None;

        /// <summary>
        /// None lets every media type through.
        /// </summary>
        public void SetSupportedTypes(AssetType type)
        {
            _supportedTypes = type;
        }

        public virtual void OnDragEnter(DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        public virtual void OnDragOver(DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        public virtual void OnDragLeave(DragEventArgs e)
        {
        }

        public virtual void OnCancelDragLeave(DragEventArgs e)
        {
        }

        public virtual void OnDrop(DragEventArgs e)
        {
            e.Handled = true;
        }

        public virtual void OnDrop(PreAddedFilesArgs args)
        {
        }

        /// <summary>
        /// Adds the existing files of a supported type to the library and then to the view; missing
        /// files are skipped.
        /// </summary>
        protected void AddDroppedFiles(string[] fileNames)
        {
            if (fileNames == null)
            {
                return;
            }
            ILibrary library = EditingViewSolution.Current == null ? null : EditingViewSolution.Current.Library;
            foreach (string file in fileNames.Where(File.Exists))
            {
                AssetId assetId = library == null ? null : library.GetMediaAsset(file);
                if (assetId == null)
                {
                    assetId = AssetId.FromFile(file);
                    if (library != null)
                    {
                        library.AddMediaAssetAsync(new[] { file }, false);
                        assetId = library.GetMediaAsset(file) ?? assetId;
                    }
                }
                if (_supportedTypes != AssetType.None && assetId.Type != _supportedTypes)
                {
                    continue;
                }
                AddToTimeline(assetId);
            }
            AddCompleted();
        }

        protected virtual void AddToTimeline(AssetId assetId)
        {
        }

        protected virtual void AddCompleted()
        {
        }
    }
}
