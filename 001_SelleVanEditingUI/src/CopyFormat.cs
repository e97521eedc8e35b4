namespace SelleVan.EditingUI
{
    /// <summary>
    /// Define the copy format.
    /// </summary>
    public enum CopyFormat
    {
        /// <summary>
        /// Copy VisualItem
        /// </summary>
        VisualItem,

        /// <summary>
        /// Copy KeyFrame
        /// </summary>
        KeyFrame,

        Item = VisualItem,

        Items = VisualItem,

        KeyFrames = KeyFrame,
    }
}
