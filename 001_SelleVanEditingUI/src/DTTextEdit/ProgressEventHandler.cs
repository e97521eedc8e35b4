/*
 * Handler type for progress notices, plus their two states, Start and Complete.
 */
namespace DTTextEdit
{
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    public enum ProgressState
    {
        Start,
        Complete
    }
}
