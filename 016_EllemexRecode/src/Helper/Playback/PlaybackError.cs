namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Why the preview stopped with an error.
    /// </summary>
    public enum PlaybackError
    {
        None,
        PlaybackRunningFileCorrupt,
        PlaybackRunningInsufficientVideoMemory,
    }
}
