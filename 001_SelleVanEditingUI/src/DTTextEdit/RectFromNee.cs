using System.Runtime.InteropServices;

namespace DTTextEdit
{
    /// <summary>
    /// NeE用の矩形構造です。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RectFromNee
    {
        /// <summary>
        /// 左上のx座標
        /// </summary>
        public int left;

        /// <summary>
        /// 左上のy座標
        /// </summary>
        public int top;

        /// <summary>
        /// 右下のx座標
        /// </summary>
        public int right;

        /// <summary>
        /// 右下のy座標
        /// </summary>
        public int bottom;
    }
}
