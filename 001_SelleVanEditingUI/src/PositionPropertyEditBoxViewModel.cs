/*
 * Connects the X and Y value editors in a position property's template to this view model, which
 * uses the base class's unscaled ValueX and ValueY. When the template loads, each named editor
 * that is found gets the shared pre-edit handler and per-axis drag handlers, and unloading removes
 * the same handlers. A drag start raises isPartOfAction and opens one History unit that the drag
 * end commits, so all changes made during the drag undo as one step. Edits outside a drag get
 * their own unit inside the base setters.
 */
namespace SelleVan.EditingUI
{
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.Utilities.UndoRedo;
    using System.Windows;

    public sealed class PositionPropertyEditBoxViewModel : PositionPropertyViewModel
    {
        /// <summary>
        /// Create an instance of the PositionPropertyEditBoxViewModel class
        /// </summary>
        /// <param name="property"></param>
        /// <param name="propertyEffectItem"></param>
        public PositionPropertyEditBoxViewModel(FXPropertyPosition property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only base disposal runs here; editor handlers are removed in OnDataTypeUIUnLoaded.
            base.Dispose(disposing);
        }

        /// <summary>
        /// OnDataTypeUILoaded
        /// </summary>
        /// <param name="sender"></param>
        protected override void OnDataTypeUILoaded(object sender)
        {
            // sender must be a FrameworkElement because it is cast directly. An editor that
            // FindName cannot find is simply not wired.
            FrameworkElement contentControl = (FrameworkElement)sender;
            var valueXEditor = contentControl.FindName("ValueXEditor") as ValueEditor;
            var valueYEditor = contentControl.FindName("ValueYEditor") as ValueEditor;
            if (valueXEditor != null)
            {
                valueXEditor.PreValueEdit += OnPreValueEdit;
                valueXEditor.ValueDragStarted += OnValueXDragStarted;
                valueXEditor.ValueDragCompleted += OnValueXDragCompleted;
            }

            if (valueYEditor != null)
            {
                valueYEditor.PreValueEdit += OnPreValueEdit;
                valueYEditor.ValueDragStarted += OnValueYDragStarted;
                valueYEditor.ValueDragCompleted += OnValueYDragCompleted;
            }
        }

        /// <summary>
        /// OnDataTypeUIUnLoaded
        /// </summary>
        /// <param name="sender"></param>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            // Removes exactly what OnDataTypeUILoaded added, so repeated load and unload cycles do
            // not stack duplicate handlers.
            FrameworkElement contentControl = (FrameworkElement)sender;
            var valueXEditor = contentControl.FindName("ValueXEditor") as ValueEditor;
            var valueYEditor = contentControl.FindName("ValueYEditor") as ValueEditor;
            if (valueXEditor != null)
            {
                valueXEditor.PreValueEdit -= OnPreValueEdit;
                valueXEditor.ValueDragStarted -= OnValueXDragStarted;
                valueXEditor.ValueDragCompleted -= OnValueXDragCompleted;
            }

            if (valueYEditor != null)
            {
                valueYEditor.PreValueEdit -= OnPreValueEdit;
                valueYEditor.ValueDragStarted -= OnValueYDragStarted;
                valueYEditor.ValueDragCompleted -= OnValueYDragCompleted;
            }
        }

        /// <summary>
        /// OnValueXDragStarted event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueXDragStarted(object sender, RoutedEventArgs e)
        {
            // Setting the flag before Start makes the base ValueX setter skip its own Start and
            // Commit for every change during the drag.
            isPartOfAction = true;
            History.Start("ValueX", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// OnValueXDragCompleted event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueXDragCompleted(object sender, RoutedEventArgs e)
        {
            // Closes the unit opened at drag start. The flag is cleared afterwards, so later edits
            // start their own units again.
            History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// OnValueYDragStarted event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueYDragStarted(object sender, RoutedEventArgs e)
        {
            // The same grouping as the X drag, with the unit named "ValueY".
            isPartOfAction = true;
            History.Start("ValueY", GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        /// <summary>
        /// OnValueYDragCompleted event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueYDragCompleted(object sender, RoutedEventArgs e)
        {
            // Commit comes before clearing the flag, matching the X drag.
            History.Commit();
            isPartOfAction = false;
        }
    }
}
