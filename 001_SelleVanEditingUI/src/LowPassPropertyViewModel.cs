/*
 * Binds a low-pass filter's cutoff frequency to the editor and keeps it between zero and half of
 * the sample rate reported by the parent PropertyManager. The cutoff is the first entry of the
 * effect item's property list. It is clamped when the view model is built and again when the
 * SampleRate format changes, and model-side changes are passed on as Value notifications. A typed
 * edit is one history step. A drag on the value editor or the slider thumb opens a step when it
 * starts and commits it when it ends, and isPartOfAction tells the Value setter not to open its
 * own step in the meantime.
 */
using System.ComponentModel;
using System.Windows;

using SelleVan.Common;
using SelleVan.Editing;
using SysPrims = System.Windows.Controls.Primitives;

namespace SelleVan.EditingUI
{
    public sealed class LowPassPropertyViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// Effect whose first property is the cutoff. Every accessor here indexes Properties[0] and
        /// casts it to FXPropertyLong.
        /// </summary>
        private EffectItemViewModel effectItem = null;
        private const int MIN_VALUE = 0;

        public LowPassPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)
        {
            this.effectItem = effectItem;

            // Passes model-side cutoff changes on as Value notifications even before any template
            // has loaded.
            effectItem.EffectProperty.Properties[0].PropertyChanged += CutoffFrequency_PropertyChanged;

            // Clamps the stored cutoff at construction. With a 48000 sample rate Max is 24000, so
            // a stored 30000 becomes 24000 and bindings are told that Value changed. This write
            // goes around History, so it cannot be undone.
            if (CheckValue(Max))
            {
                OnPropertyChanged("Value");
            }
        }

        public override string Name
        {
            get { return effectItem.EffectProperty.Properties[0].Name + ":"; }
        }

        public int Min
        {
            get { return MIN_VALUE; }
        }

        public int Max
        {
            // Integer division: 48000 gives 24000, and an odd 11025 gives 5512. A PropertyManager
            // must be found among the parents, because SampleRate is read from the result with no
            // check.
            get { return this.FindParent<PropertyManager>().SampleRate / 2; }
        }

        public int Step
        {
            get { return (effectItem.EffectProperty.Properties[0] as FXPropertyLong).Step; }
        }

        public int Value
        {
            get { return (effectItem.EffectProperty.Properties[0] as FXPropertyLong).Value; }
            set
            {
                // Equal values exit early so no empty history step is recorded.
                if (Value != value)
                {
                    // During a drag, the drag-start handler has already opened the history step,
                    // so each intermediate value joins that step instead of starting its own.
                    if (isPartOfAction == false)
                    {
                        History.Start("Cutoff Frequency", this.GetEffectPropertiesChangedAction(), true);

                        this.NotifyStartPropertyChange();
                    }

                    (effectItem.EffectProperty.Properties[0] as FXPropertyLong).Value = value;

                    if (isPartOfAction == false)
                    {
                        History.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Only a SampleRate change is handled here. The cutoff is clamped to the new half rate,
        /// and Max is announced even when no clamp was needed so that slider bounds follow the new
        /// rate.
        /// </summary>
        public override void OnTimelineFormatChanged(string formatName)
        {
            base.OnTimelineFormatChanged(formatName);

            if (formatName == "SampleRate")
            {
                if (CheckValue(Max))
                {
                    OnPropertyChanged("Value");
                }

                OnPropertyChanged("Max");
            }
        }

        /// <summary>
        /// Lowers the cutoff to max when it is above, writing to the model directly without a
        /// history step, and returns whether it did so. Values at or below max, including negative
        /// ones, are left alone.
        /// </summary>
        private bool CheckValue(int max)
        {
            if (Value > max)
            {
                (effectItem.EffectProperty.Properties[0] as FXPropertyLong).Value = max;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes on only Value changes of the cutoff property, so bindings to this view model
        /// refresh. Other property names are ignored.
        /// </summary>
        private void CutoffFrequency_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;

            switch (propertyName)
            {
                case "Value":
                    {
                        OnPropertyChanged("Value");
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Opens one history step, labelled "Cutoff Frequency", for the whole value-editor drag.
        /// The matching completed handler commits it and clears the flag.
        /// </summary>
        private void OnValueEditorDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;

            History.Start("Cutoff Frequency", this.GetEffectPropertiesChangedAction(), true);

            this.NotifyStartPropertyChange();
        }

        private void OnValueEditorDragCompleted(object sender, RoutedEventArgs e)
        {
            History.Commit();

            isPartOfAction = false;
        }

        /// <summary>
        /// A thumb drag opens its step under the label "Value", while the value-editor drag and the
        /// setter use "Cutoff Frequency".
        /// </summary>
        private void sliderThumb_DragStarted(object sender, SysPrims.DragStartedEventArgs e)
        {
            isPartOfAction = true;

            History.Start("Value", this.GetEffectPropertiesChangedAction(), true);

            this.NotifyStartPropertyChange();
        }

        private void sliderThumb_DragCompleted(object sender, SysPrims.DragCompletedEventArgs e)
        {
            History.Commit();

            isPartOfAction = false;
        }

        /// <summary>
        /// Hooks the template's ValueEditor and slider thumb. Each one is looked up by name and
        /// skipped if it is not there.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
            FrameworkElement templateElement = sender as FrameworkElement;

            ValueEditor valueEditor = templateElement.FindName("ValueEditor") as ValueEditor;
            if (valueEditor != null)
            {
                valueEditor.PreValueEdit += OnPreValueEdit;
                valueEditor.ValueDragStarted += OnValueEditorDragStarted;
                valueEditor.ValueDragCompleted += OnValueEditorDragCompleted;
            }

            var thumb = templateElement.FindChildByName("sliderThumb") as SysPrims.Thumb;
            if (thumb != null)
            {
                thumb.DragStarted += sliderThumb_DragStarted;
                thumb.DragCompleted += sliderThumb_DragCompleted;
            }

            // Restores the cutoff subscription after an unload; removing first keeps a single handler.
            effectItem.EffectProperty.Properties[0].PropertyChanged -= CutoffFrequency_PropertyChanged;
            effectItem.EffectProperty.Properties[0].PropertyChanged += CutoffFrequency_PropertyChanged;
        }

        /// <summary>
        /// Mirrors the load handler by detaching what it attached from the same named elements.
        /// </summary>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            FrameworkElement templateElement = sender as FrameworkElement;

            ValueEditor valueEditor = templateElement.FindName("ValueEditor") as ValueEditor;
            if (valueEditor != null)
            {
                valueEditor.PreValueEdit -= OnPreValueEdit;
                valueEditor.ValueDragStarted -= OnValueEditorDragStarted;
                valueEditor.ValueDragCompleted -= OnValueEditorDragCompleted;
            }

            var thumb = templateElement.FindChildByName("sliderThumb") as SysPrims.Thumb;
            if (thumb != null)
            {
                thumb.DragStarted -= sliderThumb_DragStarted;
                thumb.DragCompleted -= sliderThumb_DragCompleted;
            }

            // Cutoff subscription from the constructor or the last load ends here, so a view model whose template
            // never loads keeps its handler.
            effectItem.EffectProperty.Properties[0].PropertyChanged -= CutoffFrequency_PropertyChanged;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
