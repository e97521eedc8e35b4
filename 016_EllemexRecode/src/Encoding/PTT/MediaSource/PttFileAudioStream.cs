/*
 * Describes one audio stream of an input file, reading bit rate, channel count, sample rate and
 * format from the stream metadata and deriving the license feature needed to import it. The
 * constructor calls Init first, because the display name built afterwards reads Format, then turns
 * a three-letter language code into a display name and ISO 639-1 code. GetAudioEncoding is static
 * and maps the transcoder's format string to an AudioEncoding value plus a LicenseLimitationId,
 * which Init stores on the item.
 */
using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using Ellemex.License;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding.Interfaces;
using Ellemex.Recode.Encoding.PTT;
using Ellemex.Recode.Encoding.PTT.Helpers;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Resources;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding.PTT.MediaSource
{
    class PttFileAudioStream : PttFileItem, IAudioStream, IAudioStreamWithProfile
    {
        #region ctor
        public PttFileAudioStream(IPropertyContainer streamMetaData, INMTranscoderItemConfigurator configurator,
                                  PttFileItem parent, PttFileItem previous, string uniqueId, int internalIndex)
            : base(streamMetaData, configurator, parent, previous, uniqueId)
        {
            InternalIndex = internalIndex;
            Init();

            AudioAttributes = new ProfileAudioAttributes();

            // Language comes from the configurator's metadata, while format and channels come from
            // streamMetaData.
            var languageCode = MetadataHelper.GetMetaInfoStringValue(configurator, "NMT.MetaData.StreamLanguage");
            var lang = LanguageHelper.LanguageFromThreeLetterCode(languageCode);
            Language = lang.DisplayName;
            TwoLetterLC = lang.Iso639Alpha2;

            // Name is language plus format description and, only when the metadata has a channel
            // count, that count with the localized suffix appended directly; a 6-channel stream
            // gives "<language> <format> 6<suffix>".
            string displayName = Language;
            displayName += " " + Format.GetLocalizedDescription();

            if (streamMetaData.HasProperty(PropertyKeyFactory.Create(PredefinedPropertyKey.NMTAcdLCP2ChannelNumber)))
                displayName += " " + streamMetaData.GetInt32(PropertyKeyFactory.Create(PredefinedPropertyKey.NMTAcdLCP2ChannelNumber)) +
                    StringLoader.Load("idsChannelSuffix");

            Name = displayName;
        }
        #endregion

        /// <summary>
        /// Unlike Name, this always includes a channel part, formatted from Channels by
        /// PttItem.GetChannelsDisplayString.
        /// </summary>
        protected override string GetItemDisplayName()
        {
            return string.Format("{0} {1} {2}", Language, Format.GetLocalizedDescription(), PttItem.GetChannelsDisplayString(Channels));
        }

        #region IAudioStream

        public int InternalIndex { get; private set; }
        public ProfileAudioAttributes AudioAttributes { get; set; }

        public int BitRate { get; private set; }

        public int Channels { get; private set; }

        public int SampleRate { get; private set; }

        public AudioEncoding Format { get; private set; }

        public string DisplayFormat
        {
            get { return PttItem.GetFormatDisplayString(Format); }
        }

        private void Init()
        {
            // Zero stands for no license feature; it stays zero when the format has no case or its
            // case assigns no limitation.
            LicenseLimitationId limitation = 0;
            var channels = StreamMetaData.GetInt32Value(PredefinedPropertyKey.NMTAcdLCP2ChannelNumber);
            string format = StreamMetaData.GetStringValue(PredefinedPropertyKey.NMTAcdLCP2AudioFormat);
            Format = GetAudioEncoding(format, channels, ref limitation);
            LicenseLimitation = limitation;

            BitRate = StreamMetaData.GetInt32Value(PredefinedPropertyKey.NMTAcdLCP2BitRate);
            Channels = StreamMetaData.GetInt32Value(PredefinedPropertyKey.NMTAcdLCP2ChannelNumber);
            SampleRate = StreamMetaData.GetInt32Value(PredefinedPropertyKey.NMTAcdLCP2SampleRate);
        }

        /// <summary>
        /// The switch compares exact, case-sensitive strings: any other value, including null,
        /// returns Unset and leaves limitation as the caller passed it. Cases that assign no
        /// limitation also leave it unchanged. Example: ("MPEG2_L3", 2) gives Mp3 with
        /// FeatureMp3Import.
        /// </summary>
        public static AudioEncoding GetAudioEncoding(string format, int channels, ref LicenseLimitationId limitation)
        {
            var audioEncoding = AudioEncoding.Unset;
            switch (format)
            {
                // Plain "MPEG" and every layer 1 and 2 variant map to Mp2.
                case "MPEG":
                case "MPEG1_L2":
                case "MPEG1_L1":
                case "MPEG2_L1":
                case "MPEG2_L2":
                case "MPEG25_L1":
                case "MPEG25_L2":
                    audioEncoding = AudioEncoding.Mp2;
                    limitation = LicenseLimitationId.FeatureMp2Import;
                    break;

                case "MPEG1_L3":
                case "MPEG2_L3":
                case "MPEG25_L3":
                    audioEncoding = AudioEncoding.Mp3;
                    limitation = LicenseLimitationId.FeatureMp3Import;
                    break;

                case "AAC":
                    audioEncoding = AudioEncoding.Aac;
                    limitation = LicenseLimitationId.FeatureAacImport;
                    break;

                case "SLS":
                    audioEncoding = AudioEncoding.SLS;
                    limitation = LicenseLimitationId.FeatureOssXllImport;
                    break;

                // HE-AAC is tied to the LC-AAC decode feature, not the import feature used by AAC
                // and LCAAC.
                case "HEAAC":
                    audioEncoding = AudioEncoding.HeAac;
                    limitation = LicenseLimitationId.FeatureAacDecodeLcAac;
                    break;

                case "LCAAC":
                    audioEncoding = AudioEncoding.LcAac;
                    limitation = LicenseLimitationId.FeatureAacImport;
                    break;

                case "NSLA":
                    // treat as LCAAC
                    audioEncoding = AudioEncoding.LcAac;
                    limitation = LicenseLimitationId.FeatureAacImport;
                    break;

                case "PSAAC":
                    audioEncoding = AudioEncoding.PsAac;
                    limitation = LicenseLimitationId.FeatureAacBitstream;
                    break;

                case "AC3":
                    audioEncoding = AudioEncoding.Ac3;
                    // Only 2 or 6 channels set the 5.1 decode feature; other counts, such as 1,
                    // leave limitation unchanged.
                    if (channels == 2 || channels == 6)
                        limitation = LicenseLimitationId.FeatureAc3Decode51;
                    break;

                case "AIFF":
                    audioEncoding = AudioEncoding.Aiff;
                    limitation = LicenseLimitationId.FeatureAudiophile;
                    break;

                case "AMR":
                case "AMR-WB":
                    audioEncoding = AudioEncoding.Amr;
                    limitation = LicenseLimitationId.FeatureAmrImport;
                    break;

                case "MONKEYSAUDIO":
                    audioEncoding = AudioEncoding.MonkeysAudio;
                    limitation = LicenseLimitationId.FeatureApe;
                    break;
                case "HDA":
                    // The channel count picks the feature: 2 gives stereo decode, 6 surround
                    // decode, and any other count leaves limitation unchanged.
                    audioEncoding = AudioEncoding.Dts;
                    if (channels == 2)
                        limitation = LicenseLimitationId.FeatureDtsDecodeStereo;
                    else if (channels == 6)
                        limitation = LicenseLimitationId.FeatureDtsDecodeSurround;
                    break;

                // The HD variants also map to Dts but set no feature, whatever the channel count.
                case "HDA_HD":
                    audioEncoding = AudioEncoding.Dts;
                    break;

                case "HDA_HD_Lossless":
                    audioEncoding = AudioEncoding.Dts;
                    break;

                // PCM and WMA variants need no license feature here.
                case "LPCM":
                case "PCM":
                    audioEncoding = AudioEncoding.Lpcm;
                    break;

                case "FLAC":
                    audioEncoding = AudioEncoding.Flac;
                    limitation = LicenseLimitationId.FeatureFlacImport;
                    break;

                case "VORBIS":
                    audioEncoding = AudioEncoding.Ogg;
                    limitation = LicenseLimitationId.FeatureVorbisImport;
                    break;

                case "WMA":
                case "WMA_LL":
                case "WMA_VOICE9":
                    audioEncoding = AudioEncoding.WindowsMedia;
                    break;
            }
            return audioEncoding;
        }
        #endregion

        public AudioExtension Extension
        {
            // A fixed value; no extension is derived from the stream.
            get { return AudioExtension.Unknown; }
        }

        public string Language { get; private set; }
        public string TwoLetterLC { get; private set; }
        public LicenseLimitationId LicenseLimitation { get; private set; }
    }
}
