/*
 * Where subtitles are inserted: from the beginning or from the playhead.
 */
namespace SelleVan.EditingUI
{
    public enum InsertSubtitlePosition
    {
        FromBeginning,
        FromPlayhead
    }
}
