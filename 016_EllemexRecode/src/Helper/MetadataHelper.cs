using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using NMCoFoundationLib;
using NMTTranscoderLib;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Reads metadata: the meta information the transcoder gives for an item, and the metadata of
    /// a file through the global metadata provider.
    /// </summary>
    public static class MetadataHelper
    {
        public enum PropertySets
        {
            Basic,
            All,
        }

        /// <summary>
        /// The item's meta information value as text (empty when it has none).
        /// </summary>
        public static string GetMetaInfoStringValue(INMTranscoderItemConfigurator configurator, string key)
        {
            object value = GetMetaInfoValue(configurator, key);
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// The item's meta information value as a number (0 when it has none or it is not one).
        /// </summary>
        public static int GetMetaInfoIntValue(INMTranscoderItemConfigurator configurator, string key)
        {
            object value = GetMetaInfoValue(configurator, key);
            int result;
            return value != null && int.TryParse(value.ToString(), out result) ? result : 0;
        }

        private static object GetMetaInfoValue(INMTranscoderItemConfigurator configurator, string key)
        {
            if (configurator == null)
            {
                return null;
            }
            INMCFConstStringVariantDictionary info = configurator.GetItemMetaInformation();
            return info == null ? null : info.GetValue(key);
        }

        /// <summary>
        /// The file's metadata from the global metadata provider; null (and no thumbnail) when the
        /// provider is not available or has none.
        /// </summary>
        public static IObjectMetadata GetFileMetaDataAndThumbnail(string path, PropertySets propertySets, out Bitmap thumbnail)
        {
            thumbnail = null;
            Ellemex.Framework.SmmContracts.Com.IGlobalMetadataProvider provider = SmmHelper.GetInstance().GlobalMetadataProvider;
            if (provider == null || string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            MediaPath mediaPath = new MediaPath(path, false);
            // The general properties the sources read (the streams come with every extraction).
            var keys = new List<IPropertyKey>
            {
                PropertyKeyFactory.Create(PredefinedPropertyKey.DurationExact),
                PropertyKeyFactory.Create(PredefinedPropertyKey.Resolution),
                PropertyKeyFactory.Create(PredefinedPropertyKey.AspectRatio),
            };
            return provider.GetMetadata(mediaPath, keys, File.GetLastWriteTimeUtc(path), GmdsUpdate.Immediate);
        }

        /// <summary>
        /// Stores the metadata of a source for a file made from it (nothing without the provider).
        /// </summary>
        public static void StoreFileMetaData(string path, IObjectMetadata metadata)
        {
            Ellemex.Framework.SmmContracts.Com.IGlobalMetadataProvider provider = SmmHelper.GetInstance().GlobalMetadataProvider;
            if (provider == null || metadata == null || !File.Exists(path))
            {
                return;
            }
            provider.StoreMetadata(new MediaPath(path, false), metadata.GeneralMetadata, File.GetLastWriteTimeUtc(path));
        }
    }
}
