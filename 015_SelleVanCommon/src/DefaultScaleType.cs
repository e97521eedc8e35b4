namespace SelleVan.Common
{
    /// <summary>
    /// How a clip is scaled into the movie frame by default (EditingSection.DefaultScale, the editor's scale presets).
    /// </summary>
    public enum DefaultScaleType
    {
        Fit,
        ScaleToFit,
        ScaleAndFit,
    }
}
