/*
 * Records, when the panel first loads, its own Name and the names of its direct children, plus the
 * names of Buttons one level inside child StackPanels, and keeps them in private fields.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.Common
{
    public class TraceDockPanel : DockPanel
    {
        private string _name;
        private List<string> _buttonNames = new List<string>();

        public TraceDockPanel()
        {
            Loaded += TraceButton_Loaded;
        }

        private void TraceButton_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= TraceButton_Loaded;
            _name = Name;
            foreach (var child in Children)
            {
                if (child is FrameworkElement)
                    _buttonNames.Add((child as FrameworkElement).Name);

                // A StackPanel is itself a FrameworkElement, so its own name is already recorded
                // above, before the names of its Buttons.
                if (child is StackPanel)
                {
                    foreach (var innerChild in (child as StackPanel).Children)
                    {
                        if (innerChild is Button)
                            _buttonNames.Add("Button + " + (innerChild as Button).Name);
                    }
                }
            }
        }

    }
}
