// Stand-in for the global thumbnail provider: the thumbnail renderer is not part of this build, so no thumbnail is made; a user thumbnail that is stored is kept and handed out.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalThumbnailProvider
{
    [Export(typeof(IGlobalThumbnailProvider))]
    public class ThumbnailProvider : IGlobalThumbnailProvider
    {
        private readonly Dictionary<MediaObjectId, IMediaPath> userThumbnails = new Dictionary<MediaObjectId, IMediaPath>();

        [ImportingConstructor]
        public ThumbnailProvider(IObjectIdPathMapper pathMapper)
        {
            PathMapper = pathMapper;
        }

        public IObjectIdPathMapper PathMapper { get; private set; }

        public int EllemexApplicationId { get; set; }

        public PolicyParameters PolicyParameters { get; set; }

        /// <summary>
        /// The stored user thumbnail of the object, or null: no thumbnail is rendered here.
        /// </summary>
        public IMediaPath GetThumbnail(MediaObjectId sourceId, ThumbnailSize size, DateTime fileModificationTime, GmdsUpdate updateMode = GmdsUpdate.Immediate,
                                       ThumbnailExtraction extractionMode = ThumbnailExtraction.OutOfProcess)
        {
            lock (userThumbnails)
            {
                IMediaPath thumbnail;
                if (sourceId != null && userThumbnails.TryGetValue(sourceId, out thumbnail))
                {
                    return thumbnail;
                }
            }

            Trace.TraceInformation("No thumbnail renderer is available; no thumbnail for {0}.", sourceId);
            return null;
        }

        public IEnumerable<IMediaPath> GetThumbnails(MediaObjectId sourceId, IEnumerable<ThumbnailSize> sizes, DateTime fileModificationTime,
                                                     GmdsUpdate updateMode, ThumbnailExtraction extractionMode)
        {
            return GetThumbnailPaths(sourceId, sizes);
        }

        public IEnumerable<IMediaPath> GetThumbnailsWithCourseInfo(MediaObjectId sourceId, IEnumerable<ThumbnailSize> sizes, DateTime fileModificationTime,
                                                                   GmdsUpdate updateMode, ThumbnailExtraction extractionMode, ref GtnpCourse course)
        {
            return GetThumbnailPaths(sourceId, sizes);
        }

        public IEnumerable<IMediaPath> GetThumbnailPaths(MediaObjectId sourceId, IEnumerable<ThumbnailSize> sizes)
        {
            var result = new List<IMediaPath>();
            IMediaPath thumbnail = GetThumbnail(sourceId, ThumbnailSize.None, DateTime.MinValue);
            if (thumbnail != null)
            {
                result.Add(thumbnail);
            }

            return result;
        }

        public bool ThumbnailsUpdatedFromOutside(MediaObjectId sourceId, DateTime fileModificationTimeUtc)
        {
            return false;
        }

        public void Delete(IMediaObjectId sourceId)
        {
            var id = sourceId as MediaObjectId;
            if (id != null)
            {
                lock (userThumbnails)
                {
                    userThumbnails.Remove(id);
                }
            }
        }

        public void ForceGmdsUpdate()
        {
        }

        public bool IsThumbnailExisting(IMediaPath sourceFile, ThumbnailSize size, DateTime fileModificationTimeUtc)
        {
            lock (userThumbnails)
            {
                return sourceFile != null && userThumbnails.ContainsKey(PathMapper.GetObjectId(sourceFile));
            }
        }

        public void StoreUserThumbnail(IMediaPath sourceFile, IMediaPath userThumbnail, DateTime fileModificationTime)
        {
            if (sourceFile == null) throw new ArgumentNullException("sourceFile");
            lock (userThumbnails)
            {
                userThumbnails[PathMapper.GetObjectId(sourceFile)] = userThumbnail;
            }
        }
    }
}
