// Stand-in for the NMTTranscoder COM type library: the allowed values of a profile property (a list, a range or any value).
namespace NMTTranscoderLib
{
    public interface INMProfilePropertyValues
    {
        string RestrictionType { get; }
        INMProfilePropertyValueList ValueList { get; }
        object Min { get; }
        object Max { get; }
        object Alignment { get; }
    }
}
