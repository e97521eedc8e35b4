// Stand-in for the NMCoFoundation COM media object metadata: the general properties of a media object and one container per stream.
namespace NMCoFoundationLib
{
    using System.Collections.Generic;

    /// <summary>
    /// Keeps a general property container plus per-stream containers that AddStream appends and
    /// GetStreamMetaData reads by index.
    /// </summary>
    public class NMCFMediaObjectMetaDataClass : INMCFMediaObjectMetaData
    {
        private readonly NMCFPropertyContainerClass _general = new NMCFPropertyContainerClass();
        private readonly List<NMCFPropertyContainerClass> _streams = new List<NMCFPropertyContainerClass>();

        public NMCFPropertyContainerClass General
        {
            get { return _general; }
        }

        public NMCFPropertyContainerClass AddStream()
        {
            var stream = new NMCFPropertyContainerClass();
            _streams.Add(stream);
            return stream;
        }

        public INMCFPropertyContainer GetGeneralMetaData()
        {
            return _general;
        }

        public int GetStreamCount()
        {
            return _streams.Count;
        }

        public INMCFPropertyContainer GetStreamMetaData(int index)
        {
            return _streams[index];
        }
    }
}
