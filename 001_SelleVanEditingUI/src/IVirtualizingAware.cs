/*
 * Takes an item container, as a FrameworkElement, through a single IsRendering call.
 */
using System.Windows;

namespace SelleVan.EditingUI
{
    public interface IVirtualizingAware
    {
        void IsRendering(FrameworkElement itemContainer);
    }
}
