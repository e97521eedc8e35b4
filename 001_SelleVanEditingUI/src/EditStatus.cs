namespace SelleVan.EditingUI
{
    /// <summary>
    /// 編集エンジン接続の状態を表します．
    /// </summary>
    public enum EditStatus
    {
        /// <summary>
        /// 未定義
        /// </summary>
        None = 0,

        /// <summary>
        /// 未接続
        /// </summary>
        Close,

        /// <summary>
        /// 接続済みだがプロジェクトは未オープン
        /// </summary>
        Ready,

        /// <summary>
        /// プロジェクトがオープン済み 
        /// </summary>
        Open,

        /// <summary>
        /// A text over the preview is being edited in place.
        /// </summary>
        Edit
    }
}
