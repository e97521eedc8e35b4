// Stand-in for the editing engine's TransitionType: the kind of a transition.

namespace SelleVan.Editing
{
    /// <summary>
    /// The other names the editor gives a fade in, a fade out and a cross fade are aliases of them.
    /// </summary>
    public enum TransitionType
    {
        Cut,
        Fade,
        FadeIn,
        FadeOut,
        Cross,
        CrossFade,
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
        CrossDissolve = CrossFade,
        Crossfade = CrossFade,
        FadeCross = CrossFade,
        VTransitionTypeCrossed = CrossFade,
        VTransitionTypeIn = FadeIn,
        VTransitionTypeOut = FadeOut,
    }
}
