// Stand-in for the NMPlaybackComponent COM type library (the preview player): the error every player class gives: the player is not installed (an unregistered COM class).
namespace NMPlaybackComponentLib
{
    using System.Runtime.InteropServices;

    public static class NotInstalled
    {
        public static COMException Error()
        {
            return new COMException("The preview player (NMPlaybackComponent) is not installed.", unchecked((int)0x80040154));
        }
    }
}
