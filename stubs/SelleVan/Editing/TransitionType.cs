// Stand-in for the editing engine's TransitionType: the kind of a transition between or at the ends of clips.

namespace SelleVan.Editing
{
    public enum TransitionType
    {
        Cut,
        Fade,
        FadeIn,
        FadeOut,
        Cross,
        CrossDissolve,
        CrossFade,
        Crossfade,
        FadeCross,
        ClosedCross,
        Overlap,
        Left,
        Right,
        AlphaFadeIn,
        AlphaFadeOut,
        Image2Image,
        DirectUsed,
        XSwitch,
        VTransitionTypeNoTransition,
        VTransitionTypeIn,
        VTransitionTypeOut,
        VTransitionTypeCrossed,
    }
}
