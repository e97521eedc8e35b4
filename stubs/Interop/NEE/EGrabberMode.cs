// Stand-in for the editing engine video renderer's grabber modes (NEE type library).
namespace NEE
{
    public enum EGrabberMode
    {
        EGM_NO_COLORCONVERT = 0,
    }
}
