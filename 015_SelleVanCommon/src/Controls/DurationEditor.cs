namespace SelleVan.Common
{
    /// <summary>
    /// Editor of a duration given as a whole number.
    /// </summary>
    public class DurationEditor : NumericUpDown
    {
    }
}
