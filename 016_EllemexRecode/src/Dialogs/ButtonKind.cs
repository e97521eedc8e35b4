namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// The caption of the button that closes a task list dialog without a choice.
    /// </summary>
    public enum ButtonKind
    {
        Close,
        Cancel,
    }
}
