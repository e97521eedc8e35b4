/*
 * Turns a list of paths into typed import items. StartScan walks each path: files are typed by
 * extension through GetFileType, and folders go through ScanFolder, which records a whole disc
 * structure as one item or else recurses into the folder's contents. The items live in one list in
 * the order they were found. FoundTypes, Count, PathsOf and ToStringArray read that list, and the
 * two RemoveAllButThis overloads narrow it. Each public call that changes the list ends with
 * ResetCounts, so FoundTypes matches the items afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper.MediaSource;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Walks the import paths and sorts what it finds by media type: DVD structures (VIDEO_TS) and
    /// ISO images, BD/AVCHD structures (BDMV), video files, audio files, and unsupported files.
    /// </summary>
    public class ImportPathScanner
    {
        /// <summary>
        /// Lower-case extensions with the leading dot, matched against the lower-cased result of
        /// Path.GetExtension in GetFileType; a file whose extension is listed here becomes
        /// VideoFile.
        /// </summary>
        private static readonly string[] VideoExtensions =
        {
            ".avi", ".mpg", ".mpeg", ".mp4", ".m4v", ".mkv", ".mov", ".wmv", ".flv", ".3gp", ".ts",
            ".m2ts", ".mts", ".vob", ".divx", ".ogv", ".webm", ".asf"
        };

        /// <summary>
        /// Checked only after the video list, so an extension found in both lists would count as
        /// video.
        /// </summary>
        private static readonly string[] AudioExtensions =
        {
            ".mp3", ".wav", ".wma", ".aac", ".m4a", ".flac", ".ogg", ".ape", ".aiff", ".aif", ".ac3", ".mp2", ".amr"
        };

        private readonly string[] _sourcePaths;
        /// <summary>
        /// The found items as (type, path) pairs in discovery order; a disc structure is a single
        /// pair whose path is the disc's root folder.
        /// </summary>
        private readonly List<KeyValuePair<MediaSourceType, string>> _items = new List<KeyValuePair<MediaSourceType, string>>();

        public ImportPathScanner(MediaSourceType requestedSourceTypes, string[] sourcePaths)
        {
            RequestedSouceTypes = requestedSourceTypes;
            // A null path array is treated as empty, so StartScan then finds nothing.
            _sourcePaths = sourcePaths ?? new string[] { };
            FoundTypes = new Dictionary<MediaSourceType, int>();
            // Seeds every counted type with zero, so FoundTypes can be read before any scan.
            ResetCounts();
        }

        /// <summary>
        /// The media types the caller asked for.
        /// </summary>
        public MediaSourceType RequestedSouceTypes { get; private set; }

        /// <summary>
        /// How many items of each media type were found; every type is present, zero when none.
        /// </summary>
        public Dictionary<MediaSourceType, int> FoundTypes { get; private set; }

        public int Count
        {
            // Counts every found item, Unsupported ones included.
            get { return _items.Count; }
        }

        /// <summary>
        /// The paths of the found items of the given type.
        /// </summary>
        public IEnumerable<string> PathsOf(MediaSourceType type)
        {
            // Lazy: the filter runs when the result is enumerated, so it reflects the list at that
            // moment, not at the call.
            return _items.Where(i => i.Key == type).Select(i => i.Value);
        }

        public PathScannerResult StartScan()
        {
            // A second scan starts from scratch instead of adding to the earlier result.
            _items.Clear();
            foreach (string path in _sourcePaths)
            {
                // Null or empty entries are skipped, and so is a path that is neither an existing
                // folder nor an existing file.
                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }
                if (Directory.Exists(path))
                {
                    ScanFolder(path);
                }
                else if (File.Exists(path))
                {
                    _items.Add(new KeyValuePair<MediaSourceType, string>(GetFileType(path), path));
                }
            }
            // Recounts once after all paths; the result is Success whether or not anything was
            // found.
            ResetCounts();
            return PathScannerResult.Success;
        }

        /// <summary>
        /// Keeps the items whose type is among the given flags.
        /// </summary>
        public void RemoveAllButThis(MediaSourceType type)
        {
            // An item stays when its type equals the given value or shares any bit with it, so a
            // value that combines several types keeps the items of each of them.
            _items.RemoveAll(i => i.Key != type && (i.Key & type) == 0);
            ResetCounts();
        }

        /// <summary>
        /// Keeps only the item with the given path.
        /// </summary>
        public void RemoveAllButThis(string path)
        {
            // Compared ignoring case, so every item whose path matches in any casing stays,
            // duplicates included.
            _items.RemoveAll(i => !string.Equals(i.Value, path, StringComparison.OrdinalIgnoreCase));
            ResetCounts();
        }

        public string[] ToStringArray()
        {
            return _items.Select(i => i.Value).ToArray();
        }

        /// <summary>
        /// The media type a single file is imported as.
        /// </summary>
        public static MediaSourceType GetFileType(string filePath)
        {
            // GetExtension yields null only for a null path, which then counts as having no
            // extension. Lower-casing makes "Clip.MKV" match ".mkv" and give VideoFile, and a name
            // with no extension gives Unsupported.
            string extension = (Path.GetExtension(filePath) ?? string.Empty).ToLowerInvariant();
            if (extension == ".iso")
            {
                // An ISO image is typed as a DVD without looking inside it.
                return MediaSourceType.DVD;
            }
            if (VideoExtensions.Contains(extension))
            {
                return MediaSourceType.VideoFile;
            }
            if (AudioExtensions.Contains(extension))
            {
                return MediaSourceType.Audio;
            }
            return MediaSourceType.Unsupported;
        }

        private void ScanFolder(string folder)
        {
            DirectoryInfo info = new DirectoryInfo(folder);
            // A VIDEO_TS folder given directly stands for its parent's DVD and is recorded under
            // the parent's path; nothing below it is scanned.
            if (string.Equals(info.Name, "VIDEO_TS", StringComparison.OrdinalIgnoreCase) && info.Parent != null)
            {
                _items.Add(new KeyValuePair<MediaSourceType, string>(MediaSourceType.DVD, info.Parent.FullName));
                return;
            }
            // A BDMV folder counts only when it holds index.bdmv;
            // MediaSourceTypeHelper.CheckIsAVCHDOrBD decides the type from the parent folder,
            // which is also the path recorded.
            if (string.Equals(info.Name, "BDMV", StringComparison.OrdinalIgnoreCase) && info.Parent != null && File.Exists(Path.Combine(folder, "index.bdmv")))
            {
                _items.Add(new KeyValuePair<MediaSourceType, string>(MediaSourceTypeHelper.CheckIsAVCHDOrBD(info.Parent.FullName), info.Parent.FullName));
                return;
            }
            // A folder holding a VIDEO_TS subfolder is itself a DVD root. This check comes before
            // the BDMV one, so a folder holding both is recorded as a DVD only.
            if (Directory.Exists(Path.Combine(folder, "VIDEO_TS")))
            {
                _items.Add(new KeyValuePair<MediaSourceType, string>(MediaSourceType.DVD, info.FullName));
                return;
            }
            if (File.Exists(Path.Combine(Path.Combine(folder, "BDMV"), "index.bdmv")))
            {
                _items.Add(new KeyValuePair<MediaSourceType, string>(MediaSourceTypeHelper.CheckIsAVCHDOrBD(folder), info.FullName));
                return;
            }

            string[] files;
            string[] subFolders;
            // A folder that can't be listed, for lack of rights or because of an I/O error, is
            // skipped silently and adds nothing.
            try
            {
                files = Directory.GetFiles(folder);
                subFolders = Directory.GetDirectories(folder);
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            catch (IOException)
            {
                return;
            }
            // Sorting while ignoring case makes the order independent of what the file system
            // returns, for example "a.mp4" before "B.avi".
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            Array.Sort(subFolders, StringComparer.OrdinalIgnoreCase);
            // A folder's files come before its subfolders, which are scanned depth-first. A folder
            // holding "a.mp4" and "Disc1\VIDEO_TS" yields a.mp4 as VideoFile, then Disc1 as DVD.
            foreach (string file in files)
            {
                _items.Add(new KeyValuePair<MediaSourceType, string>(GetFileType(file), file));
            }
            foreach (string subFolder in subFolders)
            {
                ScanFolder(subFolder);
            }
        }

        private void ResetCounts()
        {
            FoundTypes.Clear();
            // Only these six types are seeded with zero; each item then adds one to the count of
            // its own type.
            foreach (MediaSourceType type in new[] { MediaSourceType.DVD, MediaSourceType.BD, MediaSourceType.AVCHD, MediaSourceType.VideoFile, MediaSourceType.Audio, MediaSourceType.Unsupported })
            {
                FoundTypes[type] = 0;
            }
            foreach (var item in _items)
            {
                FoundTypes[item.Key] = FoundTypes[item.Key] + 1;
            }
        }
    }
}
