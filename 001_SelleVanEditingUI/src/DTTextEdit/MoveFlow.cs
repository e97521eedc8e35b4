namespace DTTextEdit
{
    /// <summary>
    /// カーソル移動に使う方向の定数。
    /// </summary>
    enum MoveFlow
    {
        /// <summary>
        /// 水平に動きます。
        /// </summary>
        Horizontical = 0,

        /// <summary>
        /// 垂直に動きます。
        /// </summary>
        Vertical = 1
    }
}
