// Stand-in for the DirectShow audio volume and balance interface of a graph: the volume and balance calls the players make on a graph.
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public interface IBasicAudio
    {
        [PreserveSig]
        int put_Volume(int lVolume);

        [PreserveSig]
        int get_Volume(out int plVolume);

        [PreserveSig]
        int put_Balance(int lBalance);

        [PreserveSig]
        int get_Balance(out int plBalance);
    }
}
