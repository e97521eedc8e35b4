using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Gets the style to apply to each effect item in effet editor.
    /// </summary>
    public class EffectItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Select a datatemplate for the effect item.
        /// </summary>
        /// <param name="item">The effect item view model.</param>
        /// <param name="container">The container control.</param>
        /// <returns></returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            EffectEditorItemViewModel dataModel = item as EffectEditorItemViewModel;
            FrameworkElement control = container as FrameworkElement;

            if (dataModel != null && control != null)
            {
                Style templateStyle = null;

                // Basic effect items get the basic style; every other effect view model falls back
                // to the custom style.
                if (dataModel is BasicEffectEditorItemViewModel)
                {
                    // FindResource throws if the key is not found in the control's resource scope,
                    // so both style keys must be reachable from the container.
                    templateStyle = control.FindResource("BasicEffectEditorListBoxItemStyle") as Style;
                }
                else
                {
                    templateStyle = control.FindResource("CustomEffectEditorListBoxItemStyle") as Style;
                }
                return templateStyle;
            }
            // Returning null leaves the item with its default style, as for items that are not
            // effect view models or containers that are not FrameworkElements.
            return null;
        }
    }
}
