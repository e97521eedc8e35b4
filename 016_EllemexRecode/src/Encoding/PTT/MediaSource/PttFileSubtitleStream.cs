/*
 * Builds the item for one subtitle stream. The constructor takes the language from the
 * configurator's three-letter language code and stores both a display name and a two-letter code.
 * It maps the codec string in the stream metadata to a subtitle format, and uses Unknown when
 * there is no match. In the shown code, AddChildren in PttFileMediaSource creates these items and
 * passes a running count of subtitle streams as the internal index.
 */
namespace Ellemex.Recode.Encoding.PTT.MediaSource
{
    using NMTTranscoderLib;
    using Ellemex.Framework.SmmBasics;
    using Ellemex.Framework.SmmContracts;
    using Ellemex.Recode.CommonContracts;
    using Ellemex.Recode.Helper;
    using System.ComponentModel;

    internal class PttFileSubtitleStream : PttFileItem, ISubtitleStream, IMediaItem, IItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the same container passed to the base constructor; the codec lookup below reads
        /// from it.
        /// </summary>
        private IPropertyContainer retrievedMetaData;

        public PttFileSubtitleStream(IPropertyContainer streamMetaData, INMTranscoderItemConfigurator configurator, PttFileItem parent, PttFileItem previous, string uniqueId, int internalIndex) : base(streamMetaData, configurator, parent, previous, uniqueId)
        {
            // AddChildren passes subtitleIndex++, so the first subtitle stream of a title gets 0,
            // the next gets 1, and other stream kinds are not counted.
            this.InternalIndex = internalIndex;
            this.retrievedMetaData = streamMetaData;
            // The language comes from the configurator's metadata, not from streamMetaData.
            string languageCode = MetadataHelper.GetMetaInfoStringValue(configurator, "NMT.MetaData.StreamLanguage");
            Helpers.LanguageHelper.Language language = Helpers.LanguageHelper.LanguageFromThreeLetterCode(languageCode);
            // Name and Language both get the display name.
            this.Name = this.Language = language.DisplayName;
            this.TwoLetterLC = language.Iso639Alpha2;
            string codec = this.retrievedMetaData.GetString(PropertyKeyFactory.Create(PredefinedPropertyKey.StreamCodec));
            // A null codec skips every comparison and ends at Unknown below.
            if (codec != null)
            {
                // The comparisons are exact and case-sensitive, and each match returns early, so
                // the Unknown assignment runs only when nothing matched; for example "srt" gives
                // Unknown.
                if (codec == "DVD")
                {
                    this.Format = Helpers.Subtitles.SubtitleFormat.Dvd_Subpicture;
                    return;
                }
                if (codec == "ASS")
                {
                    this.Format = Helpers.Subtitles.SubtitleFormat.Text_Ass;
                    return;
                }
                if (codec == "SRT")
                {
                    this.Format = Helpers.Subtitles.SubtitleFormat.Text_Srt;
                    return;
                }
                if (codec == "SSA")
                {
                    this.Format = Helpers.Subtitles.SubtitleFormat.Text_Ssa;
                    return;
                }
                if (codec == "UTF-8")
                {
                    this.Format = Helpers.Subtitles.SubtitleFormat.Text_Utf8;
                    return;
                }
            }
            this.Format = Helpers.Subtitles.SubtitleFormat.Unknown;
        }

        public Helpers.Subtitles.SubtitleFormat Format { get; private set; }
        public string Language { get; private set; }
        public string TwoLetterLC { get; private set; }
        /// <summary>
        /// Always None for streams read from a file.
        /// </summary>
        public SubtitleExtension Extension { get { return SubtitleExtension.None; } }
        public int InternalIndex { get; private set; }
    }
}
