/*
 * Picks a context-menu item template: color items, clip-marker items, or a general template for
 * any other MenuItemSource. Anything that is not a MenuItemSource gets null, and an exception from
 * the resource lookup is swallowed and also yields null.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public class ItemContextMenuTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            MenuItemSource itemSource = item as MenuItemSource;
            FrameworkElement element = container as FrameworkElement;
            if (itemSource != null)
            {
                try
                {
                    if (itemSource is ColorMenuItemSource)
                        return element.FindResource("ColorMenuItemTemplate") as DataTemplate;
                    else if (itemSource is ClipMarkerMenuItemSource)
                        return element.FindResource("ClipMarkerMenuItemTemplate") as DataTemplate;
                    else
                        return element.FindResource("MenuItemsTemplate") as DataTemplate;
                }
                catch (System.Exception)
                {
                    
                }
            }

            return null;
        }
    }
}
