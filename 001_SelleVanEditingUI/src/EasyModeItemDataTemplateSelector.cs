/*
 * Chooses the content template for an easy-mode track item by the runtime type of its view model:
 * empty video, no-easy item, audio or text. Each maps to a named resource looked up from the
 * container. Any other item, or a container that is not a FrameworkElement, gets null, which
 * leaves WPF's default template in place. FindResource throws when a key is not found.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public class EasyModeItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null)
            {
                DataTemplate dt = null;
                if (item is EasyModeEmptyVideoItemViewModel)
                {
                    dt = element.FindResource("EmptyVideoItemContentTemplate") as DataTemplate;
                }
                else if(item is EasyModeNoEasyItemViewModel)
                {
                    dt = element.FindResource("NoEasyItemContentTemplate") as DataTemplate;
                }
                else if (item is EasyModeAudioItemViewModel)
                {
                    dt = element.FindResource("AudioItemContentTemplate") as DataTemplate;
                }
                else if (item is EasyModeTextItemViewModel)
                {
                    dt = element.FindResource("TextItemContentTemplate") as DataTemplate;
                }

                return dt;
            }
            return null;
        }
    }
}
