// Stand-in for the media sample interface of the editing engine's type library (NEE).
namespace NEE
{
    public interface IMediaSample
    {
    }
}
