/*
 * Shows an effect's treble gain in decibels while the effect stores it as a linear amplification
 * factor in `Properties[1]`. `Value` converts with 20·log10 on read and 10^(dB/20) on write, and
 * each change is wrapped in an undo action; during a value-editor drag, the drag handlers own that
 * action. The constructor fixes `Properties[0]` to `DEFAULT_CUTOFF_VALUE`. It also subscribes to
 * `Properties[1]` so that model changes are relayed as this view model's "Value" notification.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System;
using System.ComponentModel;
using System.Windows;

namespace SelleVan.EditingUI
{
    public class TrebleLevelPropertyViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// Owner of the effect property list; index 0 must be an `FXPropertyLong` and index 1 an
        /// `FXPropertyDouble`, or the casts below yield null.
        /// </summary>
        private EffectItemViewModel effectItem;
        private const int DEFAULT_CUTOFF_VALUE = 5000;
        private const double MIN_VALUE = -9;
        /// <summary>
        /// In linear terms, −9 dB to 9 dB spans amplification of about 0.355 to 2.818.
        /// </summary>
        private const double MAX_VALUE = 9;

        #region constructor
        public TrebleLevelPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)

        {
            this.effectItem = effectItem;
            //设置cutoff(分割头)为定值5000HZ
            (effectItem.EffectProperty.Properties[0] as FXPropertyLong).Value = DEFAULT_CUTOFF_VALUE;
            effectItem.EffectProperty.Properties[1].PropertyChanged += new PropertyChangedEventHandler(AmplificationProperty_PropertyChanged);
        }
        #endregion

        #region properties
        /// <summary>
        /// Localized label with " (dB):" appended.
        /// </summary>
        public override string Name
        {
            get
            {
                return (Strings.PropertyPaletteTrebleLevelPropertyName) + " (dB):";
            }
        }

        public double Min
        {
            get { return MIN_VALUE; }
        }

        public double Max
        {
            get { return MAX_VALUE; }
        }

        /// <summary>
        /// Example: an amplification of 2 reads as about 6.02 dB; setting 9 stores about 2.818. An
        /// amplification of 1 reads as 0.
        /// </summary>
        public double Value
        {
            get
            {
                return RawValueConvertTo((effectItem.EffectProperty.Properties[1] as FXPropertyDouble).Value);
            }

            set
            {
                if (Value != value)
                {
                    if (!isPartOfAction)
                    {
                        History.Start("Treble Level", this.GetEffectPropertiesChangedAction(), true);
                        NotifyStartPropertyChange();
                    }

                    (effectItem.EffectProperty.Properties[1] as FXPropertyDouble).Value = RawValueConvertBack(value);

                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
        }

        #endregion

        #region protected  methods
        protected override void OnDataTypeUILoaded(object sender)
        {
            ValueEditor valueEditor = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
            if (valueEditor != null)
            {
                valueEditor.PreValueEdit += OnPreValueEdit;
                valueEditor.ValueDragStarted += new RoutedEventHandler(OnValueEditorDragStarted);
                valueEditor.ValueDragCompleted += new RoutedEventHandler(OnValueEditorDragCompleted);
            }
            // Removing before adding keeps exactly one subscription, even though the constructor
            // has already subscribed.
            effectItem.EffectProperty.Properties[1].PropertyChanged -= new PropertyChangedEventHandler(AmplificationProperty_PropertyChanged);
            effectItem.EffectProperty.Properties[1].PropertyChanged += new PropertyChangedEventHandler(AmplificationProperty_PropertyChanged);
        }

        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            ValueEditor valueEditor = ((FrameworkElement)sender).FindName("ValueEditor") as ValueEditor;
            if (valueEditor != null)
            {
                valueEditor.PreValueEdit -= OnPreValueEdit;
                valueEditor.ValueDragStarted -= new RoutedEventHandler(OnValueEditorDragStarted);
                valueEditor.ValueDragCompleted -= new RoutedEventHandler(OnValueEditorDragCompleted);
            }
            effectItem.EffectProperty.Properties[1].PropertyChanged -= new PropertyChangedEventHandler(AmplificationProperty_PropertyChanged);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Republishes the model's "Value" change under this view model's "Value" name so that
        /// bound controls re-read the decibel value.
        /// </summary>
        private void AmplificationProperty_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    this.OnPropertyChanged("Value"); break;
            }
        }
        private void OnValueEditorDragStarted(object sender, RoutedEventArgs e)
        {
            isPartOfAction = true;
            History.Start("Treble Level", this.GetEffectPropertiesChangedAction(), true);
            NotifyStartPropertyChange();
        }

        private void OnValueEditorDragCompleted(object sender, RoutedEventArgs e)
        {
            this.History.Commit();
            isPartOfAction = false;
        }

        /// <summary>
        /// An amplification of 0 gives `Math.Log10(0)`, which is negative infinity.
        /// </summary>
        private static double RawValueConvertTo(double amplification)
        {
            return 20 * Math.Log10(amplification);
        }

        private static double RawValueConvertBack(double bassLevel)
        {
            return Math.Pow(10, bassLevel / 20);
        }
        #endregion
    }
}
