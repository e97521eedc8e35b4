// Stand-in for the editing engine file source interface (NEE type library): loads a media file.
namespace NEE
{
    public interface INeFileSourceFilter
    {
        void Load(string fileName, int audioIndex, int flags);
    }
}
