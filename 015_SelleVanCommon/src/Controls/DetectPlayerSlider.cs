namespace SelleVan.Common
{
    /// <summary>
    /// The position slider of the detection dialogs.
    /// </summary>
    public class DetectPlayerSlider : PlayerSlider
    {
    }
}
