// Stand-in for the asset library's AssetId: the identity of an asset, its kind, and its media file or effect.

using System;
using System.IO;

namespace SelleVan.Assets.Interface
{
    public class AssetId
    {
        private readonly Guid _id;

        public AssetId(Guid id, AssetType type, string fileName)
        {
            _id = id;
            Type = type;
            FileName = fileName;
            if (!string.IsNullOrEmpty(fileName))
            {
                MediaAsset = new MediaFileAsset(this, fileName);
            }
        }

        /// <summary>
        /// The asset of a file, typed by its extension: a picture, an audio file or a video; a file
        /// of any other kind is typed None (no media).
        /// </summary>
        public static AssetId FromFile(string fileName)
        {
            string ext = (Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant();
            AssetType type = AssetType.None;
            if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp" || ext == ".gif" || ext == ".tif" || ext == ".tiff")
            {
                type = AssetType.Image;
            }
            else if (ext == ".mp3" || ext == ".wav" || ext == ".wma" || ext == ".m4a" || ext == ".aac" || ext == ".flac" || ext == ".ogg")
            {
                type = AssetType.Audio;
            }
            else if (ContainerOf(fileName) != AssetType.None || ext == ".mov" || ext == ".mpg" || ext == ".mpeg" || ext == ".m2v"
                || ext == ".vob" || ext == ".mts" || ext == ".m2ts" || ext == ".ts" || ext == ".mkv" || ext == ".flv" || ext == ".3gp"
                || ext == ".asf" || ext == ".dv" || ext == ".webm")
            {
                type = AssetType.Video;
            }
            return new AssetId(Guid.NewGuid(), type, fileName);
        }

        /// <summary>
        /// The container kind of a video file the drop zone tells apart: AVI, WMV or MPEG-4; None
        /// for any other file.
        /// </summary>
        public static AssetType ContainerOf(string fileName)
        {
            string ext = (Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant();
            if (ext == ".avi")
            {
                return AssetType.AviVideo;
            }
            if (ext == ".wmv")
            {
                return AssetType.WmvVideo;
            }
            if (ext == ".mp4" || ext == ".m4v")
            {
                return AssetType.Mpeg4Video;
            }
            return AssetType.None;
        }

        public Guid Id
        {
            get { return _id; }
        }

        public AssetType Type { get; private set; }

        public string FileName { get; private set; }

        public IMediaAsset MediaAsset { get; private set; }

        /// <summary>
        /// The effect, title or transition of the asset; set by the effect asset it identifies.
        /// </summary>
        public IEffectAsset EffectAsset { get; internal set; }

        public override bool Equals(object obj)
        {
            AssetId other = obj as AssetId;
            return other != null && other._id == _id;
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }
    }
}
