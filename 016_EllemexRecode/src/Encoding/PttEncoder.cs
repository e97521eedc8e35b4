/*
 * Builds a generic transcoder profile for one Recode profile and encoder type, wraps its property
 * containers, and hands out video, audio and target-size settings that read and write that
 * profile. If creating the COM profile, the wrapper or the video encoder throws a COMException,
 * Profile is null. Whichever of the wrapper and the video encoder was not yet made stays null, and
 * the accessors built on it return null. Dispose releases the COM profile and clears Profile.
 */
using System;
using System.Runtime.InteropServices;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding.PTT;
using Ellemex.Recode.JobManager;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// An encoder made from a Recode profile: the transcoder's generic profile for it and the
    /// video and audio settings read from and written to that profile. Profile is null when the
    /// transcoder can't make the profile.
    /// </summary>
    public abstract class PttEncoder : IEncoder, IDisposable
    {
        /// <summary>
        /// Null when creation failed before it was made; Audio and TargetSize check it before use.
        /// </summary>
        private PttProfilePropertyWrapper _wrapper;
        private PttVideoEncoder _video;

        protected PttEncoder(RecodeBaseProfile baseProfile, string encoderType)
        {
            BaseProfile = baseProfile;
            EncoderType = encoderType;
            try
            {
                Profile = new NMTranscoderProfileGenericClass();
                _wrapper = new PttProfilePropertyWrapper(Profile);
                _video = new PttVideoEncoder(_wrapper, this);
            }
            catch (COMException)
            {
                // Only Profile is reset here; a wrapper made before the failure is kept.
                Profile = null;
            }
        }

        public RecodeBaseProfile BaseProfile { get; private set; }

        /// <summary>
        /// The transcoder's profile (null without the transcoder).
        /// </summary>
        public INMTranscoderProfileGeneric Profile { get; private set; }

        public string ProfileGUID
        {
            get { return BaseProfile != null ? BaseProfile.GUID : string.Empty; }
        }

        public string EncoderType { get; private set; }

        public IVideoEncoder Video
        {
            get { return _video; }
        }

        public IAudioEncoder FirstAudio
        {
            get { return Audio(0); }
        }

        public IAudioEncoder Audio(int index)
        {
            // Each call makes a new audio encoder over the container for that index. The index is
            // not checked against MaxAudioStreamsSupported here.
            return _wrapper == null ? null : new PttAudioEncoder(_wrapper.AudioPropertyContainer(index));
        }

        public IEncoderProperty<long> TargetSize
        {
            get { return _wrapper == null ? null : new PttEncoderProperty<long>(_wrapper.GeneralPropertyContainer, "NMT.GeneralProperty.TargetSize"); }
        }

        public virtual int MaxAudioStreamsSupported
        {
            get { return 1; }
        }

        public string DumpSettings(bool extended = true)
        {
            return string.Format("Encoder {0}, profile {1}", EncoderType, ProfileGUID);
        }

        public void Dispose()
        {
            // Only a real COM object is released. Profile is cleared in every case, so a second
            // Dispose releases nothing.
            if (Profile != null && Marshal.IsComObject(Profile))
            {
                Marshal.ReleaseComObject(Profile);
            }
            Profile = null;
        }
    }
}
