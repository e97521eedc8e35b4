// Stand-in for the asset library's AudioFadeType: the audio fade of a transition.

namespace SelleVan.Assets.Interface
{
    public enum AudioFadeType
    {
        AudioFadeTypeNoFade,
        CrossFade,
        FadeIn,
        FadeInOut,
        FadeNone,
        FadeOut,
        FadeOutAndFadeIn,
        eDefault,
        eFadeIn,
        eFadeInAndOut,
        eFadeOut,
    }
}
