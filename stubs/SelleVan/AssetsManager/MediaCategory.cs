// Stand-in for the asset manager's MediaCategory: the media files of a movie's library as a category, in a video, a picture and an audio group; adding files reports each one taken in.

using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SelleVan.Assets.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.AssetsManager
{
    public class MediaCategory : Category
    {
        private readonly Library _library;

        public MediaCategory(Library library)
            : base("Media", CategoryType.MediaCollage)
        {
            _library = library;
            AddGroup(new EditableGroup("Video", MediaTypes.Video));
            AddGroup(new EditableGroup("Picture", MediaTypes.Picture));
            AddGroup(new EditableGroup("Audio", MediaTypes.Audio));
        }

        /// <summary>
        /// The library's changes (rename, label, removal) are steps of the open edit item's history,
        /// the one the editor's Undo and Redo act on.
        /// </summary>
        public History UndoHistory
        {
            get
            {
                SelleVan.Editing.Interface.IEditItem item = SelleVan.Editing.EditingSolution.Manager.CurrentItem;
                return item != null ? item.History : null;
            }
        }

        /// <summary>
        /// Adds the existing files to the library; progress is told after each file (percentage,
        /// with the file's AssetAdderProgressChangedArgs). No caller asks to be told of completion.
        /// </summary>
        public void AddMediaFiles(IList<string> fileNames, ProgressChangedEventHandler progressChanged, RunWorkerCompletedEventHandler completed, bool selectAdded)
        {
            int done = 0;
            foreach (string file in fileNames)
            {
                done++;
                if (!File.Exists(file))
                {
                    continue;
                }
                _library.AddMediaAssetAsync(new[] { file }, selectAdded);
                progressChanged(this, new ProgressChangedEventArgs(done * 100 / fileNames.Count, new AssetAdderProgressChangedArgs(file)));
            }
        }

        /// <summary>
        /// Forgets the library's media files.
        /// </summary>
        public void ClearMediaFiles()
        {
            _library.ClearAssets();
            foreach (StaticGroup group in ReadOnlyGroups)
            {
                EditableGroup editable = (EditableGroup)group;
                while (editable.ReadOnlyAssets.Count > 0)
                {
                    editable.RemoveAsset(editable.ReadOnlyAssets[0], false);
                }
            }
        }

        /// <summary>
        /// Lists the library's new media file in the group of its kind (picture, audio, else video).
        /// </summary>
        internal void AddFile(AssetId assetId)
        {
            if (assetId.Type == AssetType.Picture)
            {
                ReadOnlyGroups[1].AddAsset(new PictureFile(assetId, assetId.FileName));
            }
            else if (assetId.Type == AssetType.Audio)
            {
                ReadOnlyGroups[2].AddAsset(new AudioFile(assetId, assetId.FileName));
            }
            else
            {
                ReadOnlyGroups[0].AddAsset(new VideoFile(assetId, assetId.FileName));
            }
        }
    }
}
