// Stand-in for the NMTTranscoder COM type library: a generic encoding profile of the transcoder with its general, video and audio property containers.
namespace NMTTranscoderLib
{
    public interface INMTranscoderProfileGeneric
    {
        INMProfilePropertyContainer GetGeneralPropertyContainer();
        INMProfilePropertyContainer GetVideoPropertyContainer();
        INMProfilePropertyContainer GetAudioPropertyContainer(int index);
    }
}
