namespace SelleVan.Common
{
    /// <summary>
    /// Values rise with severity, so a threshold test such as level &gt;= Warning keeps warnings
    /// and errors.
    /// </summary>
    public enum Level
    {
        Information = 0,
        Warning = 1,
        Error = 2
    }
    public enum MediaSortDirection
    {
        AscendingDir,
        DescendingDir,
        // The callers' names for the same two directions.
        Ascending = AscendingDir,
        Descending = DescendingDir,
    }

    /// <summary>
    /// MenuItemID_Default is 0, the value of an unset item.
    /// </summary>
    public enum MenuItemID
    {
        MenuItemID_Default,
        MenuItemID_Save,
        MenuItemID_SaveAs,
        MenuItemID_Export,
        MenuItemID_BurnAgain,
        MenuItemID_CaptureToHardDisk,
        MenuItemID_ModifyAuthoringProject,
        MenuItemID_ImportDVDVR,
        MenuItemID_CaptureToDisc,
        MenuItemID_ImportBDRE,
        // Members the callers use, added after the existing ones with values that do not collide.
        BLU_RAY = 10,
        EXP_DVD_VR = 11,
    }
}
