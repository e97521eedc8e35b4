namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Whether the player can step one frame forward and back.
    /// </summary>
    public class CanNextPrevious
    {
        public bool CanNext { get; set; }
        public bool CanPrevious { get; set; }
    }
}
