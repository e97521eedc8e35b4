namespace DTTextEdit
{
    /// <summary>
    /// Command実装クラスが実装するインタフェース。
    /// Commandパターンの実装に使う。
    /// </summary>
    interface ICommand
    {
        /// <summary>
        /// コマンドを取り消す。
        /// </summary>
        void undo();
        /// <summary>
        /// コマンドを実行する。
        /// </summary>
        void redo();
        /// <summary>
        /// 前のコマンドと自分をまとめて一つのコマンドにできるか試みる。
        /// </summary>
        /// <param name="a">一つ前のコマンド</param>
        bool marge(ICommand a);

        /// <summary>
        /// コマンドに記録されたデータを物理的に削除する。
        /// UNDOフラグを立てたコマンドなど内部メモリを削除できるコマンドを物理的に削除することで
        /// メモリを解放する。
        /// </summary>
        bool isempty();
    }
}
