// Stand-in for the editing engine video renderer interface (NEE type library): hands frames to a grabber callback.
namespace NEE
{
    public interface INeVideoRender
    {
        void SetGrabberCallback(INeSampleGrabberCB callback, EGrabberMode mode);
    }
}
