using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// An item of a media file the transcoder reads: the stream metadata of the file's metadata
    /// provider together with the transcoder's item, whose duration (ms) and stream type
    /// ("VIDEO", "AUDIO", ...) it gives.
    /// </summary>
    public abstract class PttFileItem : PttItem
    {
        protected PttFileItem(IPropertyContainer streamMetaData, INMTranscoderItemConfigurator configurator, PttFileItem parent, PttFileItem previous, string uniqueId)
            : base(configurator, parent, previous)
        {
            StreamMetaData = streamMetaData;
            UniqueId = uniqueId;
            Duration = GetDuration(streamMetaData);
            StreamType = streamMetaData == null ? null : streamMetaData.GetStringValue(PredefinedPropertyKey.StreamType);
        }

        /// <summary>
        /// The metadata of the stream this item stands for.
        /// </summary>
        public IPropertyContainer StreamMetaData { get; private set; }

        /// <summary>
        /// The duration a metadata container gives, in milliseconds (0 when it has none).
        /// </summary>
        public static long GetDuration(IPropertyContainer metaData)
        {
            if (metaData == null)
            {
                return 0L;
            }
            return (long)metaData.GetDoubleValue(PredefinedPropertyKey.DurationExact);
        }
    }
}
