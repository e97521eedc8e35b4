namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// What the preview player is doing.
    /// </summary>
    public enum MediaPlayerState
    {
        Stopped,
        Playing,
        Paused,
        Error,
    }
}
