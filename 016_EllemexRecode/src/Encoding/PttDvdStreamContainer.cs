using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// A DVD item that holds streams (a title or a menu): its audio, video and subtitle children.
    /// </summary>
    public class PttDvdStreamContainer : PttDvdItem, IStreamContainer
    {
        public PttDvdStreamContainer(INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous)
            : base(configurator, parent, previous)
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
    }
}
