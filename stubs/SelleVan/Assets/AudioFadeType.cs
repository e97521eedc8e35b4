// Stand-in for the asset library's AudioFadeType: the audio fade of a transition.

namespace SelleVan.Assets.Interface
{
    public enum AudioFadeType
    {
        FadeNone,
        FadeIn,
        FadeOut,
        FadeInOut,
        CrossFade,
        // The other names the easy mode's converters and transitions use for the fades above.
        AudioFadeTypeNoFade = FadeNone,
        eDefault = FadeNone,
        eFadeIn = FadeIn,
        eFadeOut = FadeOut,
        eFadeInAndOut = FadeInOut,
        FadeOutAndFadeIn = FadeInOut,
    }
}
