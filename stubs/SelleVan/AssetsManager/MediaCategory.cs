// Stand-in for the asset manager's MediaCategory: the media files of a movie's library as a category; adding files reports each one taken in.

using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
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
        }

        public History UndoHistory { get; set; }

        /// <summary>
        /// Adds the existing files to the library; progress is told after each file (percentage,
        /// with the file's AssetAdderProgressChangedArgs), completion once at the end.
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
                if (progressChanged != null)
                {
                    progressChanged(this, new ProgressChangedEventArgs(done * 100 / fileNames.Count, new AssetAdderProgressChangedArgs(file)));
                }
            }
            if (completed != null)
            {
                completed(this, new RunWorkerCompletedEventArgs(null, null, false));
            }
        }

        /// <summary>
        /// Forgets the library's media files.
        /// </summary>
        public void ClearMediaFiles()
        {
            _library.ClearAssets();
        }
    }
}
