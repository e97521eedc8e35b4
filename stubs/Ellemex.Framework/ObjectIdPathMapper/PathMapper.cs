// Stand-in for the object-id path mapper: gives every folder a lasting id (kept in a text file, "id<TAB>path" per line), an object id is folder id plus base name, and renames and moves are recorded as id changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmBasics.Query;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.ObjectIdPathMapper
{
    [Export(typeof(IObjectIdPathMapper))]
    public class PathMapper : IObjectIdPathMapper, ITestObjectIdPathMapper
    {
        private readonly object syncRoot = new object();
        private readonly string databasePath;
        private readonly Dictionary<string, long> idsByFolder = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<long, string> foldersById = new Dictionary<long, string>();
        private readonly List<IMediaObjectIdChange> changes = new List<IMediaObjectIdChange>();
        private long lastFolderId;

        [ImportingConstructor]
        public PathMapper(ISimpleIpc simpleIpc, [Import(SmmConfiguration.OipmDatabasePath)] string databasePath)
        {
            SimpleIpc = simpleIpc;
            this.databasePath = databasePath;
            Load();
        }

        public ISimpleIpc SimpleIpc { get; private set; }

        public MediaObjectId GetObjectId(IMediaPath mediaPath)
        {
            if (mediaPath == null) throw new ArgumentNullException("mediaPath");

            string fullPath = Normalize(mediaPath.FindPathToVolume());
            string folder = Path.GetDirectoryName(fullPath);
            if (folder == null)
            {
                return new MediaObjectId(GetFolderId(fullPath), string.Empty);
            }

            return new MediaObjectId(GetFolderId(folder), Path.GetFileName(fullPath));
        }

        public MediaObjectId GetObjectIdFromWindowsBaseName(long folderId, string unnormalizedBaseName)
        {
            return new MediaObjectId(folderId, unnormalizedBaseName.Trim());
        }

        public MediaObjectId GetObjectIdFromBaseName(long folderId, string baseName, bool isBaseNameEscaped)
        {
            return new MediaObjectId(folderId, isBaseNameEscaped ? Uri.UnescapeDataString(baseName) : baseName);
        }

        public IEnumerable<MediaObjectId> GetObjectIds(IEnumerable<IMediaPath> mediaPathCollection)
        {
            return mediaPathCollection.Select(GetObjectId).ToList();
        }

        public IMediaObjectIdChange Rename(IMediaPath oldMediaPath, IMediaPath newMediaPath)
        {
            return RecordChange(oldMediaPath, newMediaPath);
        }

        public IMediaObjectIdChange Move(IMediaPath oldMediaPath, IMediaPath newMediaPath)
        {
            return RecordChange(oldMediaPath, newMediaPath);
        }

        /// <summary>
        /// The folder and its subfolders keep their ids under the new path.
        /// </summary>
        public void RenameFolder(IMediaPath oldPath, IMediaPath newPath)
        {
            string oldFolder = Normalize(oldPath.FindPathToVolume());
            string newFolder = Normalize(newPath.FindPathToVolume());
            lock (syncRoot)
            {
                foreach (KeyValuePair<string, long> entry in FoldersBelow(oldFolder))
                {
                    idsByFolder.Remove(entry.Key);
                    string moved = newFolder + entry.Key.Substring(oldFolder.Length);
                    idsByFolder[moved] = entry.Value;
                    foldersById[entry.Value] = moved;
                }

                Save();
            }

            Broadcast();
        }

        public void MoveFolder(IMediaPath oldPath, IMediaPath newPath)
        {
            RenameFolder(oldPath, newPath);
        }

        public void DeleteFolder(IMediaPath path)
        {
            string folder = Normalize(path.FindPathToVolume());
            lock (syncRoot)
            {
                foreach (KeyValuePair<string, long> entry in FoldersBelow(folder))
                {
                    idsByFolder.Remove(entry.Key);
                    foldersById.Remove(entry.Value);
                }

                Save();
            }

            Broadcast();
        }

        /// <summary>
        /// Null for an object of an unknown folder.
        /// </summary>
        public IMediaPath GetPathToObject(MediaObjectId mediaObjectId)
        {
            if (mediaObjectId == null) throw new ArgumentNullException("mediaObjectId");

            string folder;
            lock (syncRoot)
            {
                if (!foldersById.TryGetValue(mediaObjectId.FolderId, out folder))
                {
                    return null;
                }
            }

            string fullPath = mediaObjectId.BaseName.Length == 0 ? folder : Path.Combine(folder, mediaObjectId.BaseName);
            return new MediaPath(fullPath, Directory.Exists(fullPath));
        }

        public long LastChangeIndex
        {
            get { lock (syncRoot) { return changes.Count; } }
        }

        /// <summary>
        /// The changes after firstIndex up to and including lastIndex; the first change has index 1.
        /// </summary>
        public IEnumerable<IMediaObjectIdChange> GetChangesBetweenIndexes(long firstIndex, long lastIndex)
        {
            var range = new ChangeIndexRange(firstIndex, lastIndex);
            lock (syncRoot)
            {
                return changes.Where((change, i) => range.Contains(i + 1)).ToList();
            }
        }

        public void DeleteVolume(IMediaPath mediaPathVolume)
        {
            string root = mediaPathVolume.Volume.Serialize();
            lock (syncRoot)
            {
                foreach (KeyValuePair<string, long> entry in idsByFolder.Where(e => e.Key.StartsWith(root, StringComparison.OrdinalIgnoreCase)).ToList())
                {
                    idsByFolder.Remove(entry.Key);
                    foldersById.Remove(entry.Value);
                }

                Save();
            }

            Broadcast();
        }

        public IEnumerable ComGetObjectIds(IEnumerable mediaPathCollection)
        {
            return GetObjectIds(mediaPathCollection.OfType<IMediaPath>());
        }

        public IEnumerable ComGetChangesBetweenIndexes(long firstIndex, long lastIndex)
        {
            return GetChangesBetweenIndexes(firstIndex, lastIndex);
        }

        public void ClearDatabase()
        {
            lock (syncRoot)
            {
                idsByFolder.Clear();
                foldersById.Clear();
                changes.Clear();
                lastFolderId = 0;
                if (File.Exists(databasePath))
                {
                    File.Delete(databasePath);
                }
            }
        }

        private IMediaObjectIdChange RecordChange(IMediaPath oldMediaPath, IMediaPath newMediaPath)
        {
            var change = new MediaObjectIdChange
                {
                    OldValue = GetObjectId(oldMediaPath),
                    NewValue = GetObjectId(newMediaPath),
                    Timestamp = DateTime.UtcNow
                };

            lock (syncRoot)
            {
                changes.Add(change);
            }

            Broadcast();
            return change;
        }

        private long GetFolderId(string folder)
        {
            lock (syncRoot)
            {
                long id;
                if (!idsByFolder.TryGetValue(folder, out id))
                {
                    id = ++lastFolderId;
                    idsByFolder.Add(folder, id);
                    foldersById.Add(id, folder);
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(databasePath)));
                    File.AppendAllText(databasePath, id + "\t" + folder + Environment.NewLine);
                }

                return id;
            }
        }

        private List<KeyValuePair<string, long>> FoldersBelow(string folder)
        {
            string prefix = folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return idsByFolder.Where(e => String.Equals(e.Key, folder, StringComparison.OrdinalIgnoreCase) ||
                                          e.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private void Load()
        {
            if (!File.Exists(databasePath))
            {
                return;
            }

            foreach (string line in File.ReadAllLines(databasePath))
            {
                int tab = line.IndexOf('\t');
                if (tab <= 0)
                {
                    continue;
                }

                long id = long.Parse(line.Substring(0, tab), System.Globalization.CultureInfo.InvariantCulture);
                string folder = line.Substring(tab + 1);
                idsByFolder[folder] = id;
                foldersById[id] = folder;
                lastFolderId = Math.Max(lastFolderId, id);
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(databasePath)));
            File.WriteAllLines(databasePath, foldersById.OrderBy(e => e.Key).Select(e => e.Key + "\t" + e.Value));
        }

        private void Broadcast()
        {
            if (SimpleIpc != null)
            {
                SimpleIpc.Broadcast(SimpleIpcMessage.ObjectIdChanged);
            }
        }

        private static string Normalize(string path)
        {
            string full = Path.GetFullPath(path);
            string root = Path.GetPathRoot(full);
            return full.Length > root.Length ? full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : full;
        }
    }
}
