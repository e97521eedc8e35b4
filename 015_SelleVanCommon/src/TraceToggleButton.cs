/*
 * Captures a label for the toggle button on its first load: its Name, or its AutomationId when
 * Name is null or empty. The handler detaches itself, so this happens once.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace SelleVan.Common
{
    public class TraceToggleButton : ToggleButton
    {
        private string _name;
        public TraceToggleButton()
        {
            Loaded += TraceToggleButton_Loaded;
        }

        void TraceToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= TraceToggleButton_Loaded;
            if (string.IsNullOrEmpty(Name))
                _name = GetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty) as string;
            else
                _name = Name;
        }
    }
}
