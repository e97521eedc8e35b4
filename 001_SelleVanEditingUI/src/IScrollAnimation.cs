/*
 * A single settable flag that switches scroll animation on or off.
 */
namespace SelleVan.EditingUI
{
    public interface IScrollAnimation
    {
        bool IsScrollAnimationEnabled
        {
            get;
            set;
        }
    }
}
