using System.Windows.Controls;
using System.Windows;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Gets the datatemplate to apply to each tip field item in property control.
    /// </summary>
    public class TipFieldDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Select a datatemplate for the tip field item.
        /// </summary>
        /// <param name="item"> The tip field item data.</param>
        /// <param name="container">The container control.</param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The container is assumed to be a FrameworkElement; any other type throws on
            // FindResource below.
            var propertyContainer = container as FrameworkElement;
            DataTemplate itemTemplate = null;
            // AutoTrimmedContent is checked before string so it gets its own trimming template.
            if (item is AutoTrimmedContent)
            {
                itemTemplate = propertyContainer.FindResource("AutoTrimInfoTextTemplate") as DataTemplate;
            }
            else if (item is string)
            {
                itemTemplate = propertyContainer.FindResource("InfoTextTemplate") as DataTemplate;
            }
            // Null for any other item type lets WPF fall back to its default template.
            return itemTemplate;
        }
    }
}
