// Stand-in for the global stream thumbnail provider: the thumbnail renderer is not part of this build, so CreateThumbnails makes none; thumbnails put in are kept in memory and handed out, renamed, moved and deleted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Ellemex.Framework.SmmContracts;
using ComStreamThumbnailProvider = Ellemex.Framework.SmmContracts.Com.IGlobalStreamThumbnailProvider;

namespace Ellemex.Framework.GlobalThumbnailProvider
{
    [Export(typeof(IGlobalStreamThumbnailProvider))]
    public class ThumbnailStreamProvider : IGlobalStreamThumbnailProvider, ComStreamThumbnailProvider
    {
        private readonly Dictionary<string, byte[]> thumbnails = new Dictionary<string, byte[]>();
        private readonly List<IMediaObjectId> changes = new List<IMediaObjectId>();

        [ImportingConstructor]
        public ThumbnailStreamProvider(IObjectIdPathMapper pathMapper)
        {
            PathMapper = pathMapper;
        }

        public IObjectIdPathMapper PathMapper { get; private set; }

        public int EllemexApplicationId { get; set; }

        public PolicyParameters PolicyParameters { get; set; }

        public Stream GetThumbnailStream(IThumbnailQuery query)
        {
            lock (thumbnails)
            {
                byte[] data;
                return thumbnails.TryGetValue(Key(query.SourceId, query.FirstSize), out data) ? new MemoryStream(data, false) : null;
            }
        }

        public void PutThumbnail(IMediaObjectId sourceId, ThumbnailSize size, DateTime fileModificationTime, Stream thumbnail)
        {
            if (sourceId == null) throw new ArgumentNullException("sourceId");
            if (thumbnail == null) throw new ArgumentNullException("thumbnail");

            var copy = new MemoryStream();
            thumbnail.CopyTo(copy);
            lock (thumbnails)
            {
                thumbnails[Key(sourceId, size)] = copy.ToArray();
                changes.Add(sourceId);
            }
        }

        /// <summary>
        /// No thumbnail renderer is available, so no thumbnail is created.
        /// </summary>
        public bool CreateThumbnails(IThumbnailQuery query)
        {
            return false;
        }

        public void Delete(IMediaObjectId sourceId)
        {
            string prefix = sourceId + "|";
            lock (thumbnails)
            {
                foreach (string key in thumbnails.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
                {
                    thumbnails.Remove(key);
                }

                changes.Add(sourceId);
            }
        }

        public void Rename(IMediaPath oldPath, IMediaPath newPath)
        {
            MediaObjectId oldId = PathMapper.GetObjectId(oldPath);
            MediaObjectId newId = PathMapper.GetObjectId(newPath);
            string prefix = oldId + "|";
            lock (thumbnails)
            {
                foreach (string key in thumbnails.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
                {
                    thumbnails[newId + "|" + key.Substring(prefix.Length)] = thumbnails[key];
                    thumbnails.Remove(key);
                }

                changes.Add(oldId);
                changes.Add(newId);
            }
        }

        public void Move(IMediaPath oldPath, IMediaPath newPath)
        {
            Rename(oldPath, newPath);
        }

        public bool LicenseHasChanged()
        {
            return false;
        }

        public long LastChangeIndex
        {
            get { lock (thumbnails) { return changes.Count; } }
        }

        public IEnumerable GetChangesBetweenIndexes(long firstIndex, long lastIndex)
        {
            return GetChangesBetween(firstIndex, lastIndex).ToList();
        }

        /// <summary>
        /// The objects changed after firstIndex up to and including lastIndex.
        /// </summary>
        public IEnumerable<IMediaObjectId> GetChangesBetween(long firstIndex, long lastIndex)
        {
            lock (thumbnails)
            {
                return changes.Where((id, i) => i + 1 > firstIndex && i + 1 <= lastIndex).Distinct().ToList();
            }
        }

        public IEnumerable<Stream> GetThumbnailStreams(IEnumerable<MediaObjectId> sourceIds, ThumbnailQuery query)
        {
            return sourceIds.Select(id => GetThumbnailStream(new ThumbnailQuery(id, query.FileModificationTimeUtc, query.FirstSize))).ToList();
        }

        public void ForceGmdsUpdate()
        {
        }

        public bool IsThumbnailExisting(IMediaPath sourceFile, ThumbnailSize size, DateTime fileModificationTimeUtc)
        {
            lock (thumbnails)
            {
                return thumbnails.ContainsKey(Key(PathMapper.GetObjectId(sourceFile), size));
            }
        }

        /// <summary>
        /// Keeps the user thumbnail file as the object's thumbnail of every size asked for later.
        /// </summary>
        public void StoreUserThumbnail(IMediaPath sourceFile, IMediaPath userThumbnail, DateTime fileModificationTime)
        {
            using (FileStream stream = File.OpenRead(userThumbnail.FindPathToVolume()))
            {
                foreach (ThumbnailSize size in Enum.GetValues(typeof(ThumbnailSize)))
                {
                    stream.Position = 0;
                    PutThumbnail(PathMapper.GetObjectId(sourceFile), size, fileModificationTime, stream);
                }
            }
        }

        #region COM interface

        /// <summary>
        /// No COM stream is made here.
        /// </summary>
        IntPtr ComStreamThumbnailProvider.GetComThumbnailStream(IThumbnailQuery query)
        {
            return IntPtr.Zero;
        }

        void ComStreamThumbnailProvider.PutThumbnail(IMediaObjectId sourceId, ThumbnailSize size, DateTime fileModificationTime, object thumbnail)
        {
            var stream = thumbnail as Stream;
            if (stream != null)
            {
                PutThumbnail(sourceId, size, fileModificationTime, stream);
            }
        }

        #endregion

        private static string Key(IMediaObjectId sourceId, ThumbnailSize size)
        {
            return sourceId + "|" + size;
        }
    }
}
