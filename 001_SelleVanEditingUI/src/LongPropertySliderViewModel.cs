/*
 * Links a long property's slider to the undo history through the template's slider thumb. The
 * thumb's drag handlers are attached on load and detached on unload. Each drag opens one history
 * step and sets isPartOfAction, so the values the slider writes during the drag share that step,
 * and the step is committed when the drag completes.
 */
using SelleVan.Common;
using SelleVan.Editing;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace SelleVan.EditingUI
{
    public sealed class LongPropertySliderViewModel : LongPropertyViewModel
    {
        public LongPropertySliderViewModel(FXPropertyLong property, TreeViewItemViewModel propertyEffectItem)
            : base(property, propertyEffectItem)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnDataTypeUILoaded(object sender)
        {
			// Only the slider thumb is hooked. A template without one leaves every change to the
			// inherited setter, which records one history step per value.
			Thumb thumb = (sender as FrameworkElement).FindChildByName("sliderThumb") as Thumb;
            if (thumb != null)
            {
                thumb.DragStarted += sliderThumb_DragStarted;
                thumb.DragCompleted += sliderThumb_DragCompleted;
            }
        }

		protected override void OnDataTypeUIUnLoaded(object sender)
		{
			Thumb thumb = (sender as FrameworkElement).FindChildByName("sliderThumb") as Thumb;
			if (thumb != null)
			{
				thumb.DragStarted -= sliderThumb_DragStarted;
				thumb.DragCompleted -= sliderThumb_DragCompleted;
			}
		}

        private void sliderThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            isPartOfAction = true;

            History.Start("Value", this.GetEffectPropertiesChangedAction(), true);

            this.NotifyStartPropertyChange();
        }

        private void sliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            History.Commit();

            isPartOfAction = false;
        }
    }
}
