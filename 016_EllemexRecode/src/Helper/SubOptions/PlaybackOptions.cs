namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// Volume and mute of the preview player.
    /// </summary>
    public class PlaybackOptions
    {
        public double Volume = 0.5;
        public bool Mute;
    }
}
