using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// An item of a DVD the transcoder reads (title, menu, stream).
    /// </summary>
    public class PttDvdItem : PttItem
    {
        public PttDvdItem(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous)
            : base(configurator, parent, previous)
        {
            // The name and id the DVD reader gives the item (empty when it gives none).
            Name = Helper.MetadataHelper.GetMetaInfoStringValue(configurator, "DvdItem.MetaData.Name");
            UniqueId = Helper.MetadataHelper.GetMetaInfoStringValue(configurator, "DvdItem.MetaData.Id");
        }

        public double Quality { get; set; }
        public bool CanSetQuality { get; protected set; }
        public bool IsCompressable { get; protected set; }
        public double MinQuality { get; protected set; }
        public double MaxQuality { get; protected set; }
        public long CompressedSize { get; protected set; }

        /// <summary>
        /// Compressed size relative to the item's size (1 when the size is not known).
        /// </summary>
        public double CompressionRatio
        {
            get { return Size > 0 ? (double)CompressedSize / Size : 1.0; }
        }

        /// <summary>
        /// Reads the item's values again after the DVD reader reported a change.
        /// </summary>
        public virtual void Update(bool updateSize, bool updateChildren)
        {
            ReportPropertyChanged(string.Empty);
        }
    }
}
