/*
 * Magnet action kinds for indicators; Normal is the only member.
 */
namespace SelleVan.EditingUI
{
    public enum TimelineMagnetAction
    {
        Normal
    }
}
