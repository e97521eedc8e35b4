namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// The answer of a job interaction dialog (source missing, disc not empty, profile exists).
    /// </summary>
    public enum InteractionResult
    {
        Cancel,
        OK,
        Browse,
    }
}
