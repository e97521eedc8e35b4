namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// The answer when no menus are selected for a DVD copy.
    /// </summary>
    public enum ModeChangeSelection
    {
        Cancel,
        SwitchToMainMovie,
        ReselectMenues,
        ContinueAsItIs,
    }
}
