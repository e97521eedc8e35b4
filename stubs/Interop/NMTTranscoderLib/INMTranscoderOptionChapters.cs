// Stand-in for the NMTTranscoder COM type library: the chapter option of an item (chapter names and start times).
namespace NMTTranscoderLib
{
    public interface INMTranscoderOptionChapters
    {
        int GetChapterCount();
        string GetChapterName(int index);
        long GetChapterStart(int index);
        void ClearChapters();
        void AddChapter(string name, long start);
    }
}
