/*
 * Two settable flags: whether applied by click, and whether the mouse entered.
 */
namespace SelleVan.EditingUI
{
    public interface IRealTimeApply
    {
        bool ClickApplied { get; set; }

        bool MouseEntered { get; set; }
    }
}
