/*
 * Binds one FXPropertyDouble to a template that holds a ValueEditor and a ControlDial, and takes
 * Value, Min and Max from DoublePropertyViewModel. A drag on either control opens one undo
 * transaction when it starts and commits it when it ends. In between, isPartOfAction makes each
 * Value write skip its own Start/Commit. Template load attaches the handlers and unload removes
 * them.
 */
using System.Windows;

using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
	public sealed class DoublePropertyControlDialViewModel : DoublePropertyViewModel
    {
        #region Constructors

        public DoublePropertyControlDialViewModel(FXPropertyDouble property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        #endregion Constructors

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion IDisposable

        #region Overriden methods

        /// <summary>
        /// Both controls share the same drag handlers, but only the ValueEditor gets the base
        /// PreValueEdit handler; the dial is wired for drag start and drag end only.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
			FrameworkElement dataUITemplate = (FrameworkElement)sender;

			//add event handling on editor value changings
			ValueEditor valueEditor = dataUITemplate.FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit += new RoutedEventHandler(this.OnPreValueEdit);
				valueEditor.ValueDragStarted += new RoutedEventHandler(this.OnValueDragStarted);
				valueEditor.ValueDragCompleted += new RoutedEventHandler(this.OnValueDragCompleted);
			}

			// If the template has no ControlDial by this name, only the editor is wired, and any
			// Value writes the dial makes go through the setter's one-transaction-per-write path.
			ControlDial valueDialer = dataUITemplate.FindName("ValueDialer") as ControlDial;
			if (valueDialer != null)
			{
				valueDialer.ValueDragStarted += new RoutedEventHandler(this.OnValueDragStarted);
				valueDialer.ValueDragCompleted += new RoutedEventHandler(this.OnValueDragCompleted);
			}
		}

		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			FrameworkElement dataUITemplate = (FrameworkElement)sender;

			//remove event handling on editor value changings
			ValueEditor valueEditor = dataUITemplate.FindName("ValueEditor") as ValueEditor;
			if (valueEditor != null)
			{
				valueEditor.PreValueEdit -= new RoutedEventHandler(this.OnPreValueEdit);
				valueEditor.ValueDragStarted -= new RoutedEventHandler(this.OnValueDragStarted);
				valueEditor.ValueDragCompleted -= new RoutedEventHandler(this.OnValueDragCompleted);
			}

			ControlDial valueDialer = dataUITemplate.FindName("ValueDialer") as ControlDial;
			if (valueDialer != null)
			{
				valueDialer.ValueDragStarted -= new RoutedEventHandler(this.OnValueDragStarted);
				valueDialer.ValueDragCompleted -= new RoutedEventHandler(this.OnValueDragCompleted);
			}
		}

        #endregion Overridden methods

        #region Control Events

        /// <summary>
        /// Sets isPartOfAction before opening the transaction, so every Value write during the drag
        /// joins it; the Value setter in DoublePropertyViewModel checks this flag.
        /// </summary>
        private void OnValueDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;

            this.History.Start("Value", this.GetEffectPropertiesChangedAction(), true);
            this.NotifyStartPropertyChange();
        }

        /// <summary>
        /// Commits the drag's one transaction, then clears the flag so later single writes open
        /// their own transactions again.
        /// </summary>
        private void OnValueDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        #endregion Control Events
    }
}
