namespace DTTextEdit
{
    /// <summary>
    /// 描画サービスで定義される列挙型です。 
    /// </summary>
    enum StringAlignment
    {
        /// <summary>
        /// 左寄せ
        /// </summary>
        Left,
        /// <summary>
        /// 中央
        /// </summary>
        Center,
        /// <summary>
        /// 右寄せ
        /// </summary>
        Right
    }
}
