namespace DTTextEdit
{
    /// <summary>
    /// ドキュメントの更新の種類です。
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Distinguishes a replacement update from a full clear of the document.
        /// </summary>
        Replace,
        Clear
    }
}
