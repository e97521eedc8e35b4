// Stand-in for the NMPlaybackComponent COM type library (the preview player): direct access mode of a disc source.
namespace NMPlaybackComponentLib
{
    public interface INMPCGenericDiscSourceDirectAccess
    {
        bool DirectAccess { get; set; }
    }
}
