// Stand-in for the editing engine's ChapterRangeChangeHandler: handles a change of the chapters' positions.

namespace SelleVan.Editing
{
    public delegate void ChapterRangeChangeHandler();
}
