namespace DTTextEdit
{
    /// <summary>
    /// 配置の方向を表します。
    /// </summary>
    enum AlignDirection
    {
        /// <summary>
        /// Forward and Back are the only two directions of placement.
        /// </summary>
        Forward,
        Back
    }
}
