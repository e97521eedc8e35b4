/*
 * Internal list of the four scroll directions: up, down, left, right.
 */
namespace DTTextEdit
{
    /// <summary>
    /// スクロールの方向です。
    /// </summary>
    enum ScrollDirection
    {
        Up,
        Down,
        Left,
        Right
    }
}
