/*
 * Names the adorner kinds, with Unknown first as the default value.
 */
namespace SelleVan.EditingUI
{
    public enum AdornerType
    {
        Unknown,
        Trim,
        LeftRoll,
        RightRool,
        Cut,
        Slip
    }
}
