using System.Linq;

namespace Ellemex.Framework.GlobalMetadataStore
{
    /// <summary>
    /// Unknown is zero, so an unset code reads as Unknown.
    /// </summary>
    public enum DBErrorCode
    {
        Unknown = 0, // unknow exception, let developers diagnose with log
        FatalError = 1, // No action. Need to restart;
        Busy = 2, // Used as return from retries
        DiskFull = 3, // Free space,
        CannotCreateGmds = 4
    }
}
