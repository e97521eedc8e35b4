// Stand-in for the editing engine's TransitionAlignment: where a transition sits on the cut between two clips.

namespace SelleVan.Editing
{
    public enum TransitionAlignment
    {
        Center,
        Left,
        Right,
    }
}
