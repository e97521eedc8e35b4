/*
 * Groups the streams of one title of a media file. Each stream list filters the item's current
 * children by interface and is evaluated anew on each enumeration, so streams added later show up.
 * A child with several of these interfaces appears in each matching list.
 */
using System.Collections.Generic;
using System.Linq;
using Ellemex.Framework.SmmContracts;
using Ellemex.Recode.CommonContracts;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// A title of a media file: the container of its audio, video and subtitle streams.
    /// </summary>
    public class PttFileStreamContainer : PttFileItem, IStreamContainer
    {
        public PttFileStreamContainer(IPropertyContainer streamMetaData, INMTranscoderItemConfigurator configurator, PttFileItem parent, PttFileItem previous, string uniqueId)
            : base(streamMetaData, configurator, parent, previous, uniqueId)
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
