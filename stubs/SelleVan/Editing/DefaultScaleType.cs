// Stand-in for the editing engine's DefaultScaleType: how a clip is scaled into the movie frame.

namespace SelleVan.Editing
{
    public enum DefaultScaleType
    {
        Fit,
        ScaleToFit,
        ScaleAndFit,
    }
}
