/*
 * Records, per media object, which property keys extraction has tried and where each value came
 * from. It also holds the file time and size those values belong to, and a few status flags.
 * Combine merges another record in, treating the default time and a zero size as unset so they
 * never overwrite known values. Clone builds on Combine and then copies the flags that Combine
 * leaves alone. ObjectMetadata keeps one of these and forwards its own extraction-info members to
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ellemex.Framework.SmmContracts;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// The extraction state of a media object: which keys were tried, where each value came from,
    /// and the file time and size the values belong to.
    /// </summary>
    [Serializable]
    public class MediaObjectExtractionInfo : IMediaObjectExtractionInfo
    {
        private readonly HashSet<IPropertyKey> triedKeys = new HashSet<IPropertyKey>();
        private readonly Dictionary<IPropertyKey, PropertySource> sources = new Dictionary<IPropertyKey, PropertySource>();

        public MediaObjectExtractionInfo()
        {
            // DateTime.MinValue marks the time as unknown; Combine skips a source time equal to
            // it.
            FileModificationTime = DateTime.MinValue;
        }

        public bool GetHasPropertyBeenTriedToExtract(IPropertyKey key)
        {
            return key != null && triedKeys.Contains(key);
        }

        public void SetHasPropertyBeenTriedToExtract(IPropertyKey key)
        {
            if (key != null)
            {
                triedKeys.Add(key);
            }
        }

        public void AddHasPropertyBeenTriedToExtract(IMediaObjectExtractionInfo other)
        {
            var info = other as MediaObjectExtractionInfo;
            // An ObjectMetadata is accepted in place of an extraction info, and its tried keys are
            // read from the instance it holds. Any other implementation is ignored.
            if (info == null && other is ObjectMetadata)
            {
                info = (MediaObjectExtractionInfo)((ObjectMetadata)other).ExtractionInfo;
            }

            if (info != null)
            {
                triedKeys.UnionWith(info.triedKeys);
            }
        }

        public void ClearHasPropertyBeenTriedToExtract()
        {
            triedKeys.Clear();
        }

        /// <summary>
        /// Unknown for a key without a recorded source.
        /// </summary>
        public PropertySource GetPropertySourceType(IPropertyKey key)
        {
            PropertySource source;
            return key != null && sources.TryGetValue(key, out source) ? source : PropertySource.Unknown;
        }

        public void SetPropertySourceType(IPropertyKey key, PropertySource sourceType)
        {
            if (key != null)
            {
                sources[key] = sourceType;
            }
        }

        internal IEnumerable<IPropertyKey> TriedKeys
        {
            // Returns a copy, so callers can neither change the set nor see later additions.
            get { return triedKeys.ToList(); }
        }

        /// <summary>
        /// Takes over the tried keys, sources, time and size of another extraction info.
        /// </summary>
        internal void Combine(MediaObjectExtractionInfo other)
        {
            triedKeys.UnionWith(other.triedKeys);
            foreach (KeyValuePair<IPropertyKey, PropertySource> pair in other.sources)
            {
                // The other info's source wins for a key that both have.
                sources[pair.Key] = pair.Value;
            }

            if (other.FileModificationTime != DateTime.MinValue)
            {
                FileModificationTime = other.FileModificationTime;
            }

            if (other.Size != 0)
            {
                Size = other.Size;
            }

            // Once either side is used by another process the result stays so; a false on the
            // other side never clears it.
            IsUsedByOtherProcess |= other.IsUsedByOtherProcess;
        }

        internal MediaObjectExtractionInfo Clone()
        {
            var clone = new MediaObjectExtractionInfo();
            // Combining into a fresh instance copies the tried keys and sources into new
            // collections, along with time, size and the used-by-other-process flag. The three
            // flags below are not carried by Combine.
            clone.Combine(this);
            clone.IsPoisoned = IsPoisoned;
            clone.IsLimitedByLicense = IsLimitedByLicense;
            clone.IsStoring = IsStoring;
            return clone;
        }

        #region Properties

        public bool IsPoisoned { get; set; }

        public bool IsLimitedByLicense { get; set; }

        public bool IsUsedByOtherProcess { get; set; }

        public bool IsStoring { get; set; }

        public DateTime FileModificationTime { get; set; }

        public long Size { get; set; }

        #endregion
    }
}
