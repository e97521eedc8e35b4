// Stand-in for the asset library's LibraryHelper: finds the asset of a media file (in the open movie's library, else a new one for the file) and the asset of a built-in effect.

using System;
using System.Collections.Generic;
using System.IO;

namespace SelleVan.Assets.Interface
{
    public static class LibraryHelper
    {
        private static readonly Dictionary<string, AssetId> _fileAssets = new Dictionary<string, AssetId>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<Guid, AssetId> _effectAssets = new Dictionary<Guid, AssetId>();

        /// <summary>
        /// The asset of the file, the same one each time; null when the file does not exist or is
        /// no media (no picture, audio or video).
        /// </summary>
        public static AssetId GetMediaAssetSwiftly(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }
            AssetId assetId;
            if (!_fileAssets.TryGetValue(fileName, out assetId))
            {
                assetId = AssetId.FromFile(fileName);
                _fileAssets.Add(fileName, assetId);
            }
            return assetId.Type == AssetType.None ? null : assetId;
        }

        /// <summary>
        /// The drop zone's quick look at a file: the kind of its asset, with the container kind of
        /// an AVI, WMV or MPEG-4 video added; null when the file does not exist or is no media.
        /// </summary>
        public static AssetId GetMediaAssetRapidly(string fileName)
        {
            AssetId assetId = GetMediaAssetSwiftly(fileName);
            AssetType container = AssetId.ContainerOf(fileName);
            if (assetId == null || container == AssetType.None)
            {
                return assetId;
            }
            return new AssetId(assetId.Id, assetId.Type | container, fileName);
        }

        /// <summary>
        /// The asset of the effect with the engine id (the same one each time); the subtitle effect's
        /// is a text asset (the subtitle trim takes text assets).
        /// </summary>
        public static AssetId GetEffectAssetId(Guid effectGuid, int index)
        {
            AssetId assetId;
            if (!_effectAssets.TryGetValue(effectGuid, out assetId))
            {
                assetId = new AssetId(effectGuid, effectGuid == SelleVan.AssetsManager.EffectGuids.Subtitle ? AssetType.Text : AssetType.VideoEffect, null);
                _effectAssets.Add(effectGuid, assetId);
            }
            return assetId;
        }
    }
}
