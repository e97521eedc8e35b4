namespace Ellemex.Recode.Encoding
{
    using System.Collections.Generic;
    using System.Linq;
    using Ellemex.Recode.CommonContracts;
    using NMTTranscoderLib;

    /// <summary>
    /// A title of a Blu-ray/AVCHD disc: the container of its video and audio streams, with the
    /// estimated size of its output.
    /// </summary>
    internal class PttBdTitle : PttBdItem, IStreamContainer
    {
        public PttBdTitle(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous, int internalIndex)
            : base(configurator, parent, previous, internalIndex)
        {
        }

        public IEnumerable<IAudioStream> AudioStreams
        {
            get { return Children.OfType<IAudioStream>(); }
        }

        public IEnumerable<IVideoStream> VideoStreams
        {
            get { return Children.OfType<IVideoStream>(); }
        }

        public IEnumerable<ISubtitleStream> SubtitleStreams
        {
            get { return Children.OfType<ISubtitleStream>(); }
        }

        /// <summary>
        /// The size the transcoder estimates for the title's output.
        /// </summary>
        public long CompressedSize { get; private set; }

        /// <summary>
        /// Reads the estimate again; a disabled title counts 0.
        /// </summary>
        public void UpdateEstimatedSize(bool disabled)
        {
            CompressedSize = disabled || PttConfigurator == null ? 0L : Ellemex.Recode.Helper.OptionsHelper.GetEstimatedSize(PttConfigurator.GetItemOptions());
            ReportPropertyChanged("CompressedSize");
        }
    }
}
