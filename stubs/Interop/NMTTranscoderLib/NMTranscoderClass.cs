// Stand-in for the NMTTranscoder COM class: opens a media file from what the data services read, or a disc folder from the names of its title sets and playlists; it holds no codecs, so a run fails without writing a file.
namespace NMTTranscoderLib
{
    using System;
    using System.IO;
    using System.Linq;
    using NMCoFoundationLib;
    using NMDataServicesLib;

    public class NMTranscoderClass : INMTranscoder
    {
        /// <summary>The option naming the file or disc folder to open.</summary>
        public const string SourceOption = "NMT.Option.Source";

        /// <summary>The option naming the folder written to.</summary>
        public const string TargetFolderOption = "NMT.Option.TargetFolder";

        private readonly NMTOptionsClass _options = new NMTOptionsClass();
        private NMTItemConfiguratorClass _root = new NMTItemConfiguratorClass(null);
        private NMTProgressClass _progress = new NMTProgressClass();

        public NMTranscoderClass()
        {
            _options.OfferSettable(SourceOption);
            _options.OfferSettable(TargetFolderOption);
            _options.OptionSet += (optionId, value) =>
            {
                if (optionId == SourceOption)
                {
                    _root = Open(value as string);
                }
            };
        }

        /// <summary>
        /// The items of the source: a DVD's title sets (VIDEO_TS\VTS_nn_*.VOB), a Blu-ray's
        /// playlists (BDMV\PLAYLIST\*.mpls), or a file's title with one item per stream the data
        /// services read; none for anything else.
        /// </summary>
        private static NMTItemConfiguratorClass Open(string path)
        {
            var root = new NMTItemConfiguratorClass(null);
            if (string.IsNullOrEmpty(path))
            {
                return root;
            }
            string videoTs = string.Equals(Path.GetFileName(path.TrimEnd('\\', '/')), "VIDEO_TS", StringComparison.OrdinalIgnoreCase) ? path : Path.Combine(path, "VIDEO_TS");
            string playlists = Path.Combine(Path.Combine(path, "BDMV"), "PLAYLIST");
            if (Directory.Exists(videoTs))
            {
                var titleSets = Directory.GetFiles(videoTs, "VTS_??_*.VOB").Select(f => Path.GetFileName(f).Substring(0, 6).ToUpperInvariant()).Distinct().OrderBy(s => s);
                foreach (string titleSet in titleSets)
                {
                    NMCFStringVariantDictionaryClass meta = Meta("DvdItem.MetaData.Name", titleSet);
                    meta.SetValue("DvdItem.MetaData.Id", titleSet);
                    root.AddChild(titleSet, meta);
                }
            }
            else if (Directory.Exists(playlists))
            {
                foreach (string playlist in Directory.GetFiles(playlists, "*.mpls").OrderBy(f => f))
                {
                    string name = Path.GetFileNameWithoutExtension(playlist);
                    NMCFStringVariantDictionaryClass meta = Meta("BdItem.MetaData.Type", "BdItem.Type.Title");
                    meta.SetValue("BdItem.MetaData.Name", name);
                    meta.SetValue("BdItem.MetaData.Id", name);
                    meta.SetValue("BdItem.MetaData.Duration", 0L);
                    meta.SetValue("BdItem.MetaData.Size", 0L);
                    root.AddChild(name, meta);
                }
            }
            else if (File.Exists(path))
            {
                INMCFMediaObjectMetaData metaData = new NMDSMediaFileClass(path).GetObjectMetaData(0, null);
                if (metaData.GetStreamCount() > 0)
                {
                    NMTItemConfiguratorClass title = root.AddChild("Title0", null);
                    for (int i = 0; i < metaData.GetStreamCount(); i++)
                    {
                        var stream = (INMCFPropertyContainer2)metaData.GetStreamMetaData(i);
                        title.AddChild("Stream" + i, Meta("NMT.MetaData.Item.Type", stream.GetString("NMDS.MetaData.StreamType")));
                    }
                }
            }
            return root;
        }

        private static NMCFStringVariantDictionaryClass Meta(string key, object value)
        {
            var meta = new NMCFStringVariantDictionaryClass();
            meta.SetValue(key, value);
            return meta;
        }

        public INMTranscoderItemConfigurator GetRootItemConfigurator() { return _root; }

        public INMTranscoderOptions GetTranscoderOptions() { return _options; }

        public INMTranscoderProgress GetTranscoderProgress() { return _progress; }

        /// <summary>
        /// Runs the items: no encoder can be loaded (no source was opened: the source is not
        /// valid), so the run fails at once and writes nothing.
        /// </summary>
        public void StartTranscoder()
        {
            _progress.End(NMT_PROGRESS_JOBSTATE.NMT_Progress_Failed,
                _root.GetChildItemCount() > 0 ? NMT_ErrorCode.NMT_Err_Cannot_Load_Encoder_Interface : NMT_ErrorCode.NMT_Err_Not_Valid_Source);
        }

        /// <summary>A run that has ended stays as it ended.</summary>
        public void CancelTranscoder()
        {
        }

        public bool CanPauseTranscoder() { return false; }

        public void PauseTranscoder() { }

        public void ResumeTranscoder() { }
    }
}
