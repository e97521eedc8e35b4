namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The autoplay player and whether the computer may sleep while jobs run.
    /// </summary>
    public class GeneralOptions
    {
        public string SelectedMediaPlayer { get; set; }
        public bool PreventSleepMode = true;
    }
}
