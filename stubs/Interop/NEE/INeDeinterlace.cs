// Stand-in for the editing engine deinterlace filter interface (NEE type library).
namespace NEE
{
    public interface INeDeinterlace
    {
        int SetEnabled(bool enabled);

        int SetMethod(NeDeinterlaceMethod method);
    }
}
