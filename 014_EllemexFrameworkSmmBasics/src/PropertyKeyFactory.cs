using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Creates property keys and knows the rules between keys: which can be written back to the
    /// file, which only streams carry, which share one legacy id, which must be stored together,
    /// and which are cleared when another is stored.
    /// </summary>
    public static class PropertyKeyFactory
    {
        private static readonly Dictionary<PredefinedPropertyKey, IPropertyKey> predefinedKeys = new Dictionary<PredefinedPropertyKey, IPropertyKey>();

        private static readonly IPropertyKey[] writableProperties;
        private static readonly IPropertyKey[] streamOnlyProperties;
        private static readonly Dictionary<IPropertyKey, IPropertyKey> multiMappedProperties = new Dictionary<IPropertyKey, IPropertyKey>();
        private static readonly Dictionary<IPropertyKey, IPropertyKey> inseparableProperties = new Dictionary<IPropertyKey, IPropertyKey>();
        private static readonly Dictionary<IPropertyKey, IPropertyKey> dependentProperties = new Dictionary<IPropertyKey, IPropertyKey>();

        static PropertyKeyFactory()
        {
            foreach (FieldInfo field in typeof(PredefinedPropertyKey).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var key = (PredefinedPropertyKey)field.GetValue(null);
                if (key == PredefinedPropertyKey.None || key == PredefinedPropertyKey.NotSpecified)
                {
                    continue;
                }

                var mapping = (MetadataIdMappingAttribute)field.GetCustomAttributes(typeof(MetadataIdMappingAttribute), false).FirstOrDefault();
                predefinedKeys[key] = new PropertyKey(key, field.Name,
                    mapping != null ? mapping.ExtractionLevel : ExtractionLevel.Fast,
                    mapping != null ? mapping.LegacyId : null);
            }

            // Keys that share a legacy id: the cheaper reading maps to the more thorough one.
            foreach (var group in predefinedKeys.Values.Where(k => k.LegacyId != null).GroupBy(k => k.LegacyId))
            {
                IPropertyKey[] keys = group.OrderBy(k => k.ExtractionLevel).ToArray();
                for (int i = 0; i + 1 < keys.Length; i++)
                {
                    multiMappedProperties[keys[i]] = keys[i + 1];
                }
            }

            writableProperties = new[]
                {
                    PredefinedPropertyKey.Title, PredefinedPropertyKey.Album, PredefinedPropertyKey.AlbumArtist,
                    PredefinedPropertyKey.Comment, PredefinedPropertyKey.Keywords, PredefinedPropertyKey.Creator,
                    PredefinedPropertyKey.Genre, PredefinedPropertyKey.ProductionYear, PredefinedPropertyKey.TrackNumber,
                    PredefinedPropertyKey.DiscNumber, PredefinedPropertyKey.Composer, PredefinedPropertyKey.UserDataRating
                }.Select(Create).ToArray();

            streamOnlyProperties = new[]
                {
                    PredefinedPropertyKey.StreamNumber, PredefinedPropertyKey.OriginalStreamNumber,
                    PredefinedPropertyKey.StreamType, PredefinedPropertyKey.StreamFormat, PredefinedPropertyKey.StreamCodec,
                    PredefinedPropertyKey.StreamBitRate, PredefinedPropertyKey.StreamFrameRate,
                    PredefinedPropertyKey.StreamResolution, PredefinedPropertyKey.StreamVideoAspectRatio,
                    PredefinedPropertyKey.StreamVideoFps, PredefinedPropertyKey.StreamVideoScanType,
                    PredefinedPropertyKey.NMTAcdLCP2AudioFormat, PredefinedPropertyKey.NMTAcdLCP2BitRate,
                    PredefinedPropertyKey.NMTAcdLCP2ChannelNumber, PredefinedPropertyKey.NMTAcdLCP2SampleRate
                }.Select(Create).ToArray();

            // A coordinate means nothing without its hemisphere.
            inseparableProperties[Create(PredefinedPropertyKey.GPSLatitude)] = Create(PredefinedPropertyKey.GPSLatitudeRef);
            inseparableProperties[Create(PredefinedPropertyKey.GPSLongitude)] = Create(PredefinedPropertyKey.GPSLongitudeRef);

            // TitleOrFileName is derived from Title, so storing a title makes it stale.
            dependentProperties[Create(PredefinedPropertyKey.Title)] = Create(PredefinedPropertyKey.TitleOrFileName);
        }

        /// <summary>
        /// Returns the key of a predefined property.
        /// </summary>
        public static IPropertyKey Create(PredefinedPropertyKey key)
        {
            IPropertyKey result;
            if (!predefinedKeys.TryGetValue(key, out result))
            {
                throw new ArgumentException("Not a predefined property key: " + key, "key");
            }

            return result;
        }

        /// <summary>
        /// Returns the key of a property name: a predefined key, an extended key, or a key known by
        /// its name only.
        /// </summary>
        public static IPropertyKey Create(string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("The property name is empty.", "propertyName");
            }

            IPropertyKey predefined = predefinedKeys.Values.FirstOrDefault(k => k.PropertyName == propertyName);
            if (predefined != null)
            {
                return predefined;
            }

            FieldInfo extended = typeof(ExtendedPropertyKey).GetField(propertyName, BindingFlags.Public | BindingFlags.Static);
            var mapping = extended == null ? null :
                (MetadataIdMappingAttribute)extended.GetCustomAttributes(typeof(MetadataIdMappingAttribute), false).FirstOrDefault();
            return new PropertyKey(PredefinedPropertyKey.NotSpecified, propertyName,
                mapping != null ? mapping.ExtractionLevel : ExtractionLevel.Fast,
                mapping != null ? mapping.LegacyId : null);
        }

        /// <summary>
        /// Returns the key of a legacy (data services) property id: a requested key with that id
        /// first, else the predefined key with that id that the extraction level covers, else null.
        /// </summary>
        /// <exception cref="ArgumentException">The legacy id is empty.</exception>
        public static IPropertyKey TryCreateFromLegacyId(string legacyId, IEnumerable<IPropertyKey> requestedKeys, ExtractionLevel extractionLevel)
        {
            if (String.IsNullOrEmpty(legacyId))
            {
                throw new ArgumentException("The legacy id is empty.", "legacyId");
            }

            if (requestedKeys != null)
            {
                IPropertyKey requested = requestedKeys.FirstOrDefault(k => k != null && k.LegacyId == legacyId);
                if (requested != null)
                {
                    return requested;
                }
            }

            return predefinedKeys.Values
                .Where(k => k.LegacyId == legacyId && k.ExtractionLevel <= extractionLevel)
                .OrderByDescending(k => k.ExtractionLevel)
                .FirstOrDefault();
        }

        /// <summary>
        /// Keys whose values can be written back into the media file.
        /// </summary>
        public static IEnumerable<IPropertyKey> WritableProperties
        {
            get { return writableProperties; }
        }

        /// <summary>
        /// Keys that only the stream metadata carries.
        /// </summary>
        public static IEnumerable<IPropertyKey> StreamOnlyProperties
        {
            get { return streamOnlyProperties; }
        }

        /// <summary>
        /// Pairs of keys that read the same legacy id at different extraction levels; they cannot
        /// be read together.
        /// </summary>
        public static IDictionary<IPropertyKey, IPropertyKey> MultiMappedProperties
        {
            get { return multiMappedProperties; }
        }

        /// <summary>
        /// A key that must be stored together with its mate.
        /// </summary>
        public static IDictionary<IPropertyKey, IPropertyKey> InseparableProperties
        {
            get { return inseparableProperties; }
        }

        /// <summary>
        /// A key whose dependent key is cleared when the key is stored.
        /// </summary>
        public static IDictionary<IPropertyKey, IPropertyKey> DependentProperties
        {
            get { return dependentProperties; }
        }
    }
}
