/*
 * A single settable flag that turns a drag source's adorner on or off.
 */
namespace SelleVan.EditingUI
{
    public interface IDragSource
    {
        bool IsDragAdornerEnable { get; set; }
    }
}
