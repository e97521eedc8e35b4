// Stand-in for the editing engine's ChangeStateAction: the stage of a property change.

namespace SelleVan.Editing
{
    public enum ChangeStateAction
    {
        Start,
        ChangeStart,
        Changing,
        ChangeEnd,
        End,
        ChangeCompleted,
        ChangeCompletedDeferral,
        ValueOutOfLowerLimit,
        ValueOutOfUpperLimit,
    }
}
