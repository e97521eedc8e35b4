/*
 * Turns an Enter key press into a request to move focus to a default button. It searches up the
 * visual tree for a DataContext that implements IDefaultButtonFocus and calls its
 * FireMoveFocusToDefaultButtonEvent.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Helper.Behaviors
{
    class MoveFocusToDefaultButtonBehavior : System.Windows.Interactivity.Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            base.OnDetaching();
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key other than Enter passes through untouched.
            if (e.Key == Key.Enter)
            {
                FrameworkElement element = sender as FrameworkElement;

                if (element != null)
                {
                    IDefaultButtonFocus vm = this.FindDefaultFocusHandler(element);

                    if (vm != null)
                    {
                        vm.FireMoveFocusToDefaultButtonEvent(this, EventArgs.Empty);
                        // The key press is marked handled only when a handler was found. Otherwise
                        // Enter continues to be processed as usual.
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Starts at the element itself and returns the first DataContext that implements the
        /// interface. The walk stops with null at the root, or at the first parent that is not a
        /// FrameworkElement, because the as-cast then yields null.
        /// </summary>
        private IDefaultButtonFocus FindDefaultFocusHandler(FrameworkElement parent)
        {
            while (parent != null)
            {
                if (parent.DataContext is IDefaultButtonFocus)
                {
                    return (IDefaultButtonFocus)parent.DataContext;
                }

                parent = VisualTreeHelper.GetParent(parent) as FrameworkElement;
            }

            return null;
        }
    }
}
