/*
 * Item error states. NoError is zero, so default(ErrorState) means no error.
 */
#pragma warning disable 1591

namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    public enum ErrorState
    {
        NoError,
        FileCorrupt,
        FileLocked,
        FileNotFound,
        AccessDenied,
    }
}
