namespace DTTextEdit
{
    /// <summary>
    /// Indexでアイテムを参照できるEnumerator
    /// </summary>
    public interface IRandomEnumrator<T>
    {
        /// <summary>
        /// インデックスでアイテムを参照します。
        /// </summary>
        /// <param name="index">インデックス</param>
        T this[int index] { get; }
    }
}
