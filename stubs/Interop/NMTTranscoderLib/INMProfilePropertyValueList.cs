// Stand-in for the NMTTranscoder COM type library: a list of allowed profile property values.
namespace NMTTranscoderLib
{
    public interface INMProfilePropertyValueList
    {
        int Count { get; }
        object get_ValueByIndex(int index);
    }
}
