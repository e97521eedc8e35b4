/*
 * Builds the item for one video stream and fills codec, bit rate, frame rate, aspect ratio,
 * resolution, scan type and licence limitation from the stream metadata. If the stream's own frame
 * rate is 0, the constructor walks up the parent chain to the owning PttFileMediaSource and asks
 * the global metadata provider for the frame rate of the same stream index. A Theora stream makes
 * the constructor throw. In the shown code, that exception escapes AddChildren and is caught in
 * PttFileMediaSource.Create, which then returns null. ScanType has a public setter so
 * PttFileMediaSource.SetAnalysis can replace it after analysis.
 */
namespace Ellemex.Recode.Encoding.PTT.MediaSource
{
    using NMTTranscoderLib;
    using Ellemex.Framework.SmmBasics;
    using Ellemex.Framework.SmmContracts;
    using Ellemex.License;
    using Ellemex.Recode.CommonContracts;
    using Ellemex.Recode.Helper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class PttFileVideoStream : PttFileItem, IVideoStream, IMediaItem, IItem, INotifyPropertyChanged
    {
        public PttFileVideoStream(IPropertyContainer streamMetaData, INMTranscoderItemConfigurator configurator, PttFileItem parent, PttFileItem previous, string uniqueId, bool isInterlaced, int streamId)
            : base(streamMetaData, configurator, parent, previous, uniqueId)
        {
            this.Codec = base.StreamMetaData.GetStringValue(PredefinedPropertyKey.StreamCodec);
            // The comparison ignores case, so "theora" also throws.
            if (string.Compare(this.Codec, "THEORA", true) == 0)
            {
                throw new Exception("Unsupported video Codec");
            }
            // GetLicenseLimitation reads the codec again and matches it case-sensitively, unlike
            // the Theora check above.
            this.LicenseLimitation = this.GetLicenseLimitation();
            this.BitRate = this.StreamMetaData.GetInt32Value(PredefinedPropertyKey.StreamBitRate);
            this.FrameRate = this.StreamMetaData.GetDoubleValue(PredefinedPropertyKey.StreamFrameRate);

            // try to get the info from global metadata provider
            if (this.FrameRate == 0.0)
            {
                // Any failure during the lookup is swallowed and leaves FrameRate at 0.
                try
                {
                    IItem parentItem = parent;

                    // The walk stops at the first PttFileMediaSource ancestor. The break also ends
                    // the walk when no metadata came back. If no ancestor is a media source, the
                    // loop ends at a null parent.
                    while (parentItem != null)
                    {
                        if (parentItem is PttFileMediaSource)
                        {
                            // SourcePath is already available here because the media source
                            // constructor sets it before it builds its titles and streams.
                            MediaPath path = new MediaPath((parentItem as PttFileMediaSource).SourcePath, false);
                            // Only the StreamVideoFps key is requested, together with the file's
                            // last write time from TryGetLastWriteTimeUtc.
                            IObjectMetadata metadata = SmmHelper.GetInstance().GlobalMetadataProvider.GetMetadata(
                                path,
                                new List<IPropertyKey>() { PropertyKeyFactory.Create(PredefinedPropertyKey.StreamVideoFps) },
                                path.TryGetLastWriteTimeUtc(),
                                default(GmdsUpdate));
                            if (metadata != null)
                            {
                                // streamId is the loop index from AddChildren, so the same
                                // position is used in both metadata sets.
                                IPropertyContainer stream = metadata.GetStreamMetadata(streamId);
                                this.FrameRate = stream.GetDoubleValue(PredefinedPropertyKey.StreamVideoFps);
                            }

                            break;
                        }
                        parentItem = parentItem.Parent;
                    }
                }
                catch (Exception)
                {
                }
            }

            this.AspectRatio = this.StreamMetaData.GetDoubleValue(PredefinedPropertyKey.StreamVideoAspectRatio);
            // Only ArgumentException falls back to 0x0; any other exception propagates out of the
            // constructor.
            try
            {
                IPropertyKey key = PropertyKeyFactory.Create(PredefinedPropertyKey.StreamResolution);
                Dimension res = this.StreamMetaData.GetDimension(key);
                this.VideoResolution = new Resolution(res.Width, res.Height);
            }
            catch (ArgumentException)
            {
                this.VideoResolution = new Resolution(0, 0);
            }
            this.ScanType = this.StreamMetaData.GetInt32Value(PredefinedPropertyKey.StreamVideoScanType) == 0 ? VideoScanType.Progressive : VideoScanType.Interlaced;
            // The isInterlaced argument decides the stored value. AddChildren passes the media
            // source's IsInterlaced, which is still false during construction, so streams start
            // Progressive until SetAnalysis runs.
            ScanType = isInterlaced ? VideoScanType.Interlaced : VideoScanType.Progressive;
        }

        public int BitRate { get; private set; }
        public double FrameRate { get; private set; }

        public double AspectRatio { get; private set; }

        public Resolution VideoResolution { get; private set; }
        public string Codec { get; private set; }
        /// <summary>
        /// The public setter is used by SetAnalysis to apply the analysed interlacing to every
        /// video stream.
        /// </summary>
        public VideoScanType ScanType
        {
            get;
            set;
        }
        public LicenseLimitationId LicenseLimitation { get; private set; }

        /// <summary>
        /// Maps codec strings to licence limitation ids. MPEG4_P2 and MPEG4_H261 share the Mpeg4
        /// id. An unlisted or null codec falls through to None; for example "HEVC" gives None.
        /// </summary>
        private LicenseLimitationId GetLicenseLimitation()
        {
            string str = base.StreamMetaData.GetStringValue(PredefinedPropertyKey.StreamCodec);
            switch (str)
            {
                case "VC1":
                    return LicenseLimitationId.LimiteEncoderResolutorVC1;

                case "MPEG4_H264":
                    return LicenseLimitationId.LimiteEncoderResolutorAVC;

                case "MPEG4_H263":
                    return LicenseLimitationId.LimiteEncoderResolutorH263;

                case "MPEG1":
                    return LicenseLimitationId.LimiteEncoderResolutorMpeg1;

                case "MPEG2":
                    return LicenseLimitationId.LimiteEncoderResolutorMpeg2;

                case "MPEG4_P2":
                case "MPEG4_H261":
                    return LicenseLimitationId.LimiteEncoderResolutorMpeg4;

                case "VP6":
                    return LicenseLimitationId.Streams_3580;
            }
            return LicenseLimitationId.None;
        }
    }
}
