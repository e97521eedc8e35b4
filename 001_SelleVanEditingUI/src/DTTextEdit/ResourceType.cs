/*
 * Render-resource kinds a change notice can name: font, brush, antialiasing, inline characters.
 */
namespace DTTextEdit
{
    /// <summary>
    /// 変更された描画リソースの種類です。
    /// </summary>
    enum ResourceType
    {
        Font,
        Brush,
        Antialias,
        InlineChar
    }
}
