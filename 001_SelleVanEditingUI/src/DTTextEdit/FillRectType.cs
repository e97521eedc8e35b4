/*
 * Kinds of filled rectangle: two caret styles, a line marker, an update area.
 */
namespace DTTextEdit
{
    /// <summary>
    /// 描画したい線種を定義する。
    /// </summary>
    enum FillRectType
    {
	    OverwriteCaret,
	    InsertCaret,
	    LineMarker,
	    UpdateArea,
    }
}
