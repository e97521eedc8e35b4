namespace DTTextEdit
{
    /// <summary>
    /// ドキュメント更新のイベントを処理するメソッドです。
    /// </summary>
    public delegate void DocumentUpdateEventHandler(object sender, DocumentUpdateEventArgs e);
}
