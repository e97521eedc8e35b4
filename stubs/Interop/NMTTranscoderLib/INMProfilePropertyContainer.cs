// Stand-in for the NMTTranscoder COM type library: the property container of an encoding profile.
namespace NMTTranscoderLib
{
    public interface INMProfilePropertyContainer
    {
    }
}
