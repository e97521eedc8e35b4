namespace SelleVan.EditingUI
{
    /// <summary>
    /// None means the item is not selected.
    /// </summary>
    public enum SelectionType
    {
        None,
        /// <summary>
        /// Boarder highlight effect
        /// </summary>
        Select,

        /// <summary>
        /// Boarder highlight effect + semi transparent effect in the whole area
        /// </summary>
        SelectContent,
    }
}
