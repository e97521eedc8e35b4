namespace SelleVan.EditingUI
{
    /// <summary>
    /// Types for save as option chosen by user who choose saving project before start movie wizard
    /// </summary>
    public enum SaveAsOptionType
    {
        /// <summary>
        /// The user's choice when saving before the movie wizard; Cancel stops the wizard.
        /// </summary>
        Cancel,
        SaveAs,
        PackageToFolder,
        SaveAsTemplate
    }
}
