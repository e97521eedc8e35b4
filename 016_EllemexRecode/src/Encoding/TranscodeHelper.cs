using System.Collections.Generic;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// Helpers on the transcoder: its item tree and its target folder.
    /// </summary>
    public static class TranscodeHelper
    {
        public const string TargetFolderOption = "NMT.Option.TargetFolder";
        public const string SourceOption = "NMT.Option.Source";

        /// <summary>
        /// Whether interlaced output may use AMD hardware encoding; the hardware encoders are not
        /// present, so there is nothing that forbids it.
        /// </summary>
        public static bool IsInterlacedForATI
        {
            get { return true; }
        }

        /// <summary>
        /// All items below the configurator, depth first.
        /// </summary>
        public static IEnumerable<INMTranscoderItemConfigurator> Descendants(this INMTranscoderItemConfigurator configurator)
        {
            if (configurator == null)
            {
                yield break;
            }
            int count = configurator.GetChildItemCount();
            for (int i = 0; i < count; i++)
            {
                INMTranscoderItemConfigurator child = configurator.GetChildItemConfigurator(configurator.GetChildItemId(i));
                if (child == null)
                {
                    continue;
                }
                yield return child;
                foreach (INMTranscoderItemConfigurator descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Sets the folder the transcoder writes to.
        /// </summary>
        public static void SetTargetFolder(INMTranscoder transcoder, string folder)
        {
            SetOption(transcoder, TargetFolderOption, folder);
        }

        /// <summary>
        /// Opens the media file or disc folder in the transcoder; its items are then below the
        /// root item configurator.
        /// </summary>
        public static void SetSource(INMTranscoder transcoder, string path)
        {
            SetOption(transcoder, SourceOption, path);
        }

        private static void SetOption(INMTranscoder transcoder, string optionId, string value)
        {
            INMTranscoderOptions options = transcoder.GetTranscoderOptions();
            INMProfilePropertyContainer container = Helper.OptionsHelper.GetSafeOption<INMProfilePropertyContainer>(options, optionId);
            if (container != null)
            {
                container.set_PropertyValue(optionId, value);
            }
        }
    }
}
