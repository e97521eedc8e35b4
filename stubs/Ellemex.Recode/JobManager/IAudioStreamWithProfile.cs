// Stand-in for the engine's audio stream with target settings: an audio stream that carries the audio part of the profile it is converted with.
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.JobManager
{
    public interface IAudioStreamWithProfile : IAudioStream
    {
        ProfileAudioAttributes AudioAttributes { get; set; }
    }
}
