// Stand-in for the NMTTranscoder DVD reader COM class: the transcoder reads the disc folder it is given, so the reader holds nothing of its own.
namespace NMTTranscoderLib.CoClasses
{
    public class NMTVideoDvdClass : NMTVideoDvd
    {
    }
}
