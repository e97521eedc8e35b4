/*
 * Picks the data template for a pip wizard item: PipWizardPreviewModel items get the
 * PIPEffectTemplate resource and every other item, null included, the PIPSettingTemplate.
 */
using SelleVan.Common;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public class PipWizardSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ViewModeBase viewModel = item as ViewModeBase;
            FrameworkElement element = container as FrameworkElement;
            DataTemplate result = null;
            if (viewModel is PipWizardPreviewModel)
            {
                // FindResource searches up from the container, which must be a FrameworkElement.
                result = element.FindResource("PIPEffectTemplate") as DataTemplate;
            }
            else
            {
                result = element.FindResource("PIPSettingTemplate") as DataTemplate;
            }

            return result;
        }
    }
}
