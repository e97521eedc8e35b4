/*
 * Wires the X and Y value editors of a position property's template to this view model, which
 * keeps the base class's unscaled ValueX and ValueY. On template load, each editor found by name
 * receives the shared pre-edit handler and its own drag start and drag end handlers, and unload
 * detaches them again. Between drag start and drag end, isPartOfAction stays true, so every value
 * change the drag produces joins one History unit that is committed when the drag ends. Single
 * edits outside a drag are wrapped individually by the base setters.
 */
namespace SelleVan.EditingUI
{
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.Utilities.UndoRedo;
    using System.Windows;

    public sealed class PositionPropertySlidableEditBoxViewModel : PositionPropertyViewModel
    {
        /// <summary>
        /// Create an instance of the PositionPropertySlidableEditBoxViewModel class
        /// </summary>
        /// <param name="property"></param>
        /// <param name="propertyEffectItem"></param>
        public PositionPropertySlidableEditBoxViewModel(FXPropertyPosition property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposal is left to the base class; handler removal is done in OnDataTypeUIUnLoaded.
            base.Dispose(disposing);
        }

        /// <summary>
        /// OnDataTypeUILoaded
        /// </summary>
        /// <param name="sender"></param>
        protected override void OnDataTypeUILoaded(object sender)
        {
            // The direct cast requires sender to be a FrameworkElement. Editors missing from the
            // template are skipped.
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
            // Detaches the handlers attached on load, so that a reload does not fire each handler
            // twice.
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
            // The flag goes up before History.Start, so the base ValueX setter adds every drag
            // step to this unit rather than committing each one.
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
            // Commits the whole drag as one undo step, then lowers the flag so ordinary edits are
            // wrapped individually again.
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
            // Opens a single unit named "ValueY" for a vertical drag, just as the X drag does.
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
            // Commits the vertical drag's unit before lowering the flag.
            History.Commit();
            isPartOfAction = false;
        }
    }
}
