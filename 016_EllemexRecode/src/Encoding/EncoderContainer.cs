using System.Collections.Generic;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// The encoders of a job: one default encoder made from the job's profile, used for every item
    /// of the media source unless an item has its own.
    /// </summary>
    public class EncoderContainer : IEncoderContainer
    {
        private readonly Dictionary<IItem, IEncoder> _itemEncoders = new Dictionary<IItem, IEncoder>();

        private readonly RecodeBaseProfile _baseProfile;

        public EncoderContainer(IEncoder defaultEncoder)
            : this(defaultEncoder, null)
        {
        }

        public EncoderContainer(IEncoder defaultEncoder, RecodeBaseProfile baseProfile)
        {
            Default = defaultEncoder;
            _baseProfile = baseProfile;
            ProfileGUID = baseProfile != null ? baseProfile.GUID : null;
            ContainerID = baseProfile != null ? baseProfile.ContainerID.ID : ContainerFormats.Unknown;
        }

        /// <summary>
        /// The GUID of the profile the encoders were made from.
        /// </summary>
        public string ProfileGUID { get; private set; }

        /// <summary>
        /// The container format of that profile.
        /// </summary>
        public ContainerFormats ContainerID { get; private set; }

        /// <summary>
        /// The default encoder and the encoders of single items.
        /// </summary>
        public IEnumerable<IEncoder> Encoders
        {
            get
            {
                yield return Default;
                foreach (IEncoder encoder in _itemEncoders.Values)
                {
                    yield return encoder;
                }
            }
        }

        /// <summary>
        /// Gives a title its own encoder, set up for it, when it has none yet.
        /// </summary>
        public void InitEncoderForItem(IItem item)
        {
            IStreamContainer title = item as IStreamContainer;
            if (title == null || _baseProfile == null || _itemEncoders.ContainsKey(item))
            {
                return;
            }
            IEncoder encoder = EncoderFactory.CreateEncoder(_baseProfile, System.Math.Max(1, System.Linq.Enumerable.Count(title.AudioStreams)));
            if (encoder != null)
            {
                EncoderFactory.SetEncoderProperties(encoder, _baseProfile, title, false);
                _itemEncoders[item] = encoder;
            }
        }

        public IEncoder Default { get; private set; }

        public IEncoder this[IItem mediaItem]
        {
            get
            {
                IEncoder encoder;
                return mediaItem != null && _itemEncoders.TryGetValue(mediaItem, out encoder) ? encoder : Default;
            }
        }

        /// <summary>
        /// Makes the encoder of the profile for the media source (with as many audio streams as the
        /// source's main title has) and sets its properties; null when no encoder can be made.
        /// </summary>
        public static EncoderContainer CreateEncoderContainer(RecodeBaseProfile baseProfile, IMediaSource mediaSource)
        {
            int audioStreams = 1;
            if (mediaSource != null && mediaSource.MainTitle != null)
            {
                audioStreams = System.Math.Max(1, System.Linq.Enumerable.Count(mediaSource.MainTitle.AudioStreams));
            }
            IEncoder encoder = EncoderFactory.CreateEncoder(baseProfile, audioStreams);
            if (encoder == null)
            {
                return null;
            }
            EncoderFactory.SetEncoderProperties(encoder, baseProfile, mediaSource != null ? mediaSource.MainTitle : null, false);
            return new EncoderContainer(encoder, baseProfile);
        }
    }
}
