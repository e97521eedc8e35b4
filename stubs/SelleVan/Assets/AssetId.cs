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
        /// The asset of a media file; its kind follows the file extension (picture, audio, else video).
        /// </summary>
        public static AssetId FromFile(string fileName)
        {
            string ext = (Path.GetExtension(fileName) ?? string.Empty).ToLowerInvariant();
            AssetType type = AssetType.Video;
            if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp" || ext == ".gif" || ext == ".tif" || ext == ".tiff")
            {
                type = AssetType.Picture;
            }
            else if (ext == ".mp3" || ext == ".wav" || ext == ".wma" || ext == ".m4a" || ext == ".aac" || ext == ".flac" || ext == ".ogg")
            {
                type = AssetType.Audio;
            }
            return new AssetId(Guid.NewGuid(), type, fileName);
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
