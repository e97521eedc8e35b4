/*
 * Library capabilities as a flag set. Each value is a distinct bit, so Favorites | OfflineBrowsing
 * combines to 9.
 */
using System;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    [Flags]
    public enum LibraryFeatures
    {
        None = 0,
        Favorites = 1,
        FileScannerSettings = 2,
        IndexedFolderConfiguration = 4,
        OfflineBrowsing = 8,
        NameEscaped = 16
    }
}
