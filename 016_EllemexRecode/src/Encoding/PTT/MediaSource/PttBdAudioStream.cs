/*
 * Reads one Blu-ray audio stream's bit rate, channels, sample rate, format and language from the
 * transcoder item's meta information, once in the constructor, and keeps them read-only for
 * IAudioStream.
 */
namespace Ellemex.Recode.Encoding
{
    using Ellemex.License;
    using Ellemex.Recode.CommonContracts;
    using Ellemex.Recode.CommonContracts.Encoding;
    using Ellemex.Recode.Encoding.PTT.Helpers;
    using Ellemex.Recode.Helper;
    using NMTTranscoderLib;

    /// <summary>
    /// An audio stream of a Blu-ray title, described by the disc's item meta information.
    /// </summary>
    internal class PttBdAudioStream : PttBdItem, IAudioStream
    {
        public PttBdAudioStream(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous, int internalIndex)
            : base(configurator, parent, previous, internalIndex)
        {
            BitRate = MetadataHelper.GetMetaInfoIntValue(configurator, "BdItem.MetaData.Audio.BitRate");
            Channels = MetadataHelper.GetMetaInfoIntValue(configurator, "BdItem.MetaData.Audio.Channels");
            SampleRate = MetadataHelper.GetMetaInfoIntValue(configurator, "BdItem.MetaData.Audio.SampleRate");
            LicenseLimitationId limitation = LicenseLimitationId.None;
            // Channels must already be set here because the format lookup takes it. The limitation
            // starts as None, and the stream keeps whatever GetAudioEncoding leaves in it through
            // the ref argument.
            Format = Ellemex.Recode.Encoding.PTT.MediaSource.PttFileAudioStream.GetAudioEncoding(MetadataHelper.GetMetaInfoStringValue(configurator, "BdItem.MetaData.Audio.Format"), Channels, ref limitation);
            LicenseLimitation = limitation;
            // The meta information gives a three-letter language code. The display name and the
            // two-letter ISO 639 code both come from this one looked-up language.
            LanguageHelper.Language language = LanguageHelper.LanguageFromThreeLetterCode(MetadataHelper.GetMetaInfoStringValue(configurator, "BdItem.MetaData.Audio.Language"));
            Language = language.DisplayName;
            TwoLetterLC = language.Iso639Alpha2;
            // The extension is not read from the disc; each Blu-ray audio stream gets Normal.
            Extension = AudioExtension.Normal;
        }

        public int BitRate { get; private set; }
        public int Channels { get; private set; }
        public int SampleRate { get; private set; }
        public AudioEncoding Format { get; private set; }
        public AudioExtension Extension { get; private set; }
        public string Language { get; private set; }
        public string TwoLetterLC { get; private set; }
        public LicenseLimitationId LicenseLimitation { get; private set; }
    }
}
