/*
 * Limits typing and pasting into an element to digits. It blocks Space at key-down, rejects typed
 * text that is not an integer, and cancels pastes that are not strings or contain no digits.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Ellemex.Recode.Helper.Behaviors
{
    class NumericInputOnlyBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewTextInput += AssociatedObject_PreviewTextInput;
            this.AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;

            // Pasting goes through DataObject, so a separate handler is needed. PreviewTextInput
            // does not filter pasted text.
            DataObject.AddPastingHandler(this.AssociatedObject, AssociatedObject_Pasting);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewTextInput -= AssociatedObject_PreviewTextInput;
            this.AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;

            base.OnDetaching();
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is blocked at key-down, before any text input is produced. All other keys are
            // allowed.
            e.Handled = e.Key == Key.Space;
        }

        private void AssociatedObject_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int parsedValue = 0;
            // Each typed chunk must parse as an int: "7" is accepted, while "a" or "." is blocked.
            e.Handled = !int.TryParse(e.Text, out parsedValue);
        }

        private void AssociatedObject_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                // IsMatch succeeds if there is a run of digits anywhere, so "a1" is pasted but
                // "abc" is cancelled.
                Regex regex = new Regex("[0-9]+");

                if (!regex.IsMatch(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // Non-string clipboard data, such as an image, is always refused.
                e.CancelCommand();
            }
        }
    }
}
