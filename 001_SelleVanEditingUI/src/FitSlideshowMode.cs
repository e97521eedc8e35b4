/*
 * Three choices for fitting a slideshow: cut off, reduce duration, or fit music.
 */
namespace SelleVan.EditingUI
{
    public enum FitSlideshowMode
    {
        CutOff,
        ReduceDuration,
        FitMusic,
    }
}
