/*
 * Links a long property's slidable edit box to the undo history. The template's ValueEditor gets
 * pre-edit and drag handlers on load, and they are removed on unload. Sliding the value turns the
 * whole gesture into one history step: the start handler opens it and sets isPartOfAction, so the
 * inherited Value setter only writes to the model, and the completed handler commits it.
 */
using SelleVan.Common;
using SelleVan.Editing;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace SelleVan.EditingUI
{
    public sealed class LongPropertySlidableEditBoxViewModel : LongPropertyViewModel
    {
        public LongPropertySlidableEditBoxViewModel(FXPropertyLong property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnDataTypeUILoaded(object sender)
        {
            FrameworkElement templateElement = sender as FrameworkElement;

            // The ValueEditor is found by name in the template. If it is missing, nothing is
            // attached, and every change becomes a separate step through the setter.
            ValueEditor valueEditor = templateElement.FindName("ValueEditor") as ValueEditor;
            if (valueEditor != null)
            {
                valueEditor.PreValueEdit += OnPreValueEdit;
                valueEditor.ValueDragStarted += OnValueDragStarted;
                valueEditor.ValueDragCompleted += OnValueDragCompleted;
            }
        }

        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            FrameworkElement templateElement = sender as FrameworkElement;

            ValueEditor valueEditor = templateElement.FindName("ValueEditor") as ValueEditor;
            if (valueEditor != null)
            {
                valueEditor.PreValueEdit -= OnPreValueEdit;
                valueEditor.ValueDragStarted -= OnValueDragStarted;
                valueEditor.ValueDragCompleted -= OnValueDragCompleted;
            }
        }

        /// <summary>
        /// Opens the step before any intermediate value is written, so all of them are undone
        /// together.
        /// </summary>
        private void OnValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;

            History.Start("Value", this.GetEffectPropertiesChangedAction(), true);

            this.NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the drag's step and then clears the flag, so later single edits get their own
        /// steps again.
        /// </summary>
        private void OnValueDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();

            isPartOfAction = false;
        }
    }
}
