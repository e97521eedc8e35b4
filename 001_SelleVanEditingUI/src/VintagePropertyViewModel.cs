/*
 * Presents the sample rate and bit depth of a Vintage effect to a property panel, reading and
 * writing the first two entries of the effect's property list as FXPropertyLong values. Each
 * setter call outside a drag becomes its own History transaction. Drags from the value editors and
 * the slider thumb instead open one transaction on drag start and commit it on drag completion,
 * with isPartOfAction telling the setters not to open their own. Value changes raised by the
 * effect properties are forwarded as SampleRateValue or BitDepthValue notifications so bound
 * controls refresh whatever made the change. Loading and unloading the view attach and detach
 * these handlers.
 */
using System.Windows.Controls.Primitives;



using SelleVan.Common;

using SelleVan.Editing;

using SelleVan.Utilities.UndoRedo;



namespace SelleVan.EditingUI

{
    // Use for handling View-ViewModel logic of Vintage effect property set in PropertyView

    public sealed class VintagePropertyViewModel : PropertyBaseViewModel

    {

        /// <summary>
        /// Lowest bit depth offered to the editor; BitDepthMin returns this constant instead of the
        /// property's own Min, so the editor is given 3 as its lower bound whatever range the
        /// property reports.
        /// </summary>
        private const int MIN_BIT_DEPTH_VALUE = 3;



        #region Public Constructor



        /// <summary>
        /// Keeps the effect item and subscribes to value changes of its entries at index 0 (sample
        /// rate) and index 1 (bit depth); the list must hold at least two entries or the indexing
        /// throws.
        /// </summary>
        public VintagePropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)

            : base(propertyEffectItem)

        {

            this.effectItem = effectItem;

            this.effectItem.EffectProperty.Properties[0].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SampleRateProperty_PropertyChanged);

            this.effectItem.EffectProperty.Properties[1].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(BitDepthProperty_PropertyChanged);

        }



        #endregion



        #region Public Property



        public string SampleRateName

        {

            get { return effectItem.EffectProperty.Properties[0].Name + ":"; }

        }



        public int SampleRateMin

        {

            // The cast assumes index 0 holds an FXPropertyLong; any other type throws
            // InvalidCastException when this is read.
            get { return ((FXPropertyLong)(effectItem.EffectProperty.Properties[0])).Min; }

        }



        public int SampleRateMax

        {

            get { return ((FXPropertyLong)(effectItem.EffectProperty.Properties[0])).Max; }

        }



        public int SampleRateStep

        {

            get { return ((FXPropertyLong)(effectItem.EffectProperty.Properties[0])).Step; }

        }



        public int SampleRateValue

        {

            get { return ((FXPropertyLong)(effectItem.EffectProperty.Properties[0])).Value; }

            set

            {

                // Equal values are ignored, so setting 44100 when the value is already 44100
                // records no history step and writes nothing.
                if (SampleRateValue != value)

                {

                    // Outside a drag, each set is one undo step, started before the write and
                    // committed after it. During a drag isPartOfAction is true and the drag
                    // handlers own the open step, so every intermediate value is written into that
                    // one step.
                    if (isPartOfAction == false)

                    {

                        History.Start("SampleRateValue", GetEffectPropertiesChangedAction());

                        NotifyStartPropertyChange();

                    }

                    ((FXPropertyLong)(effectItem.EffectProperty.Properties[0])).Value = value;

                    if (isPartOfAction == false)

                    {

                        History.Commit();

                    }

                }

            }

        }



        public string BitDepthName

        {

            get { return effectItem.EffectProperty.Properties[1].Name + ":"; }

        }



        public int BitDepthMin

        {

            get { return MIN_BIT_DEPTH_VALUE; }

        }



        public int BitDepthMax

        {

            get { return ((FXPropertyLong)(effectItem.EffectProperty.Properties[1])).Max; }

        }



        public int BitDepthStep

        {

            get { return ((FXPropertyLong)(effectItem.EffectProperty.Properties[1])).Step; }

        }



        public int BitDepthValue

        {

            get { return ((FXPropertyLong)(effectItem.EffectProperty.Properties[1])).Value; }

            set

            {

                // Mirrors SampleRateValue: changing 8 to 5 outside a drag records one step named
                // BitDepthValue, while inside a drag the write joins the drag's step.
                if (BitDepthValue != value)

                {

                    if (isPartOfAction == false)

                    {

                        History.Start("BitDepthValue", GetEffectPropertiesChangedAction());

                        NotifyStartPropertyChange();

                    }

                    ((FXPropertyLong)(effectItem.EffectProperty.Properties[1])).Value = value;

                    if (isPartOfAction == false)

                    {

                        History.Commit();

                    }

                }

            }

        }

        #endregion





        #region EffectsPropertiesType event handler



        /// <summary>
        /// Relays only the "Value" change of the sample rate entry as SampleRateValue; changes
        /// reported under any other property name are ignored.
        /// </summary>
        private void SampleRateProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)

        {

            switch (e.PropertyName)

            {

                case "Value":

                    OnPropertyChanged("SampleRateValue");

                    break;

            }

        }



        private void BitDepthProperty_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)

        {

            switch (e.PropertyName)

            {

                case "Value":

                    OnPropertyChanged("BitDepthValue");

                    break;



            }

        }



        #endregion



        #region ValueEditor Event Handler

        /// <summary>
        /// Opens one history step for a whole value-editor drag and sets isPartOfAction so the
        /// setters write without starting steps of their own; it relies on
        /// OnValueEditorDragCompleted to commit that step and clear the flag.
        /// </summary>
        private void OnValueEditorDragStarted(object sender, System.Windows.RoutedEventArgs e)

        {

            isPartOfAction = true;

            History.Start("Value", GetEffectPropertiesChangedAction());

            NotifyStartPropertyChange();

        }



        private void OnValueEditorDragCompleted(object sender, System.Windows.RoutedEventArgs e)

        {

            History.Commit();

            isPartOfAction = false;

        }



        /// <summary>
        /// Same pairing for the slider thumb, so a drag across many values becomes a single undo
        /// step.
        /// </summary>
        private void sliderThumb_DragStarted(object sender, DragStartedEventArgs e)

        {

            isPartOfAction = true;

            History.Start("Value", GetEffectPropertiesChangedAction());

            NotifyStartPropertyChange();

        }



        private void sliderThumb_DragCompleted(object sender, DragCompletedEventArgs e)

        {

            History.Commit();

            isPartOfAction = false;

        }

        #endregion



        #region DataModel Overriding Function

        protected override void OnDataTypeUILoaded(object sender)

        {

            // Restore the value subscriptions dropped on unload; removing first keeps the
            // constructor's subscriptions from being doubled on the first load.
            effectItem.EffectProperty.Properties[0].PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SampleRateProperty_PropertyChanged);

            effectItem.EffectProperty.Properties[0].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SampleRateProperty_PropertyChanged);

            effectItem.EffectProperty.Properties[1].PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(BitDepthProperty_PropertyChanged);

            effectItem.EffectProperty.Properties[1].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(BitDepthProperty_PropertyChanged);

            // The sender is cast directly, so a sender that is not a FrameworkElement throws; the
            // named controls are then looked up inside it.
            System.Windows.FrameworkElement element = (System.Windows.FrameworkElement)sender;



            // Each control is optional: if SampleRateValueEditor, sliderThumb or
            // BitDepthValueEditor is not found, that control is skipped without error.
            ValueEditor valueEditor = element.FindName("SampleRateValueEditor") as ValueEditor;

            if (valueEditor != null)

            {

                valueEditor.PreValueEdit += OnPreValueEdit;

                valueEditor.ValueDragStarted += OnValueEditorDragStarted;

                valueEditor.ValueDragCompleted += OnValueEditorDragCompleted;

            }



            Thumb sliderThumb = element.FindChildByName("sliderThumb") as Thumb;

            if (sliderThumb != null)

            {

                sliderThumb.DragStarted += sliderThumb_DragStarted;

                sliderThumb.DragCompleted += sliderThumb_DragCompleted;

            }



            valueEditor = element.FindName("BitDepthValueEditor") as ValueEditor;

            if (valueEditor != null)

            {

                valueEditor.PreValueEdit += OnPreValueEdit;

                valueEditor.ValueDragStarted += OnValueEditorDragStarted;

                valueEditor.ValueDragCompleted += OnValueEditorDragCompleted;

            }

        }



        protected override void OnDataTypeUIUnLoaded(object sender)

        {

            // Detaches the same handlers from the controls found the same way, so one unload
            // undoes one load. Without it, the controls would keep references to this view model,
            // and a later load would attach the handlers a second time, starting two history steps
            // per drag.
            System.Windows.FrameworkElement element = (System.Windows.FrameworkElement)sender;



            ValueEditor valueEditor = element.FindName("SampleRateValueEditor") as ValueEditor;

            if (valueEditor != null)

            {

                valueEditor.PreValueEdit -= OnPreValueEdit;

                valueEditor.ValueDragStarted -= OnValueEditorDragStarted;

                valueEditor.ValueDragCompleted -= OnValueEditorDragCompleted;

            }



            Thumb sliderThumb = element.FindChildByName("sliderThumb") as Thumb;

            if (sliderThumb != null)

            {

                sliderThumb.DragStarted -= sliderThumb_DragStarted;

                sliderThumb.DragCompleted -= sliderThumb_DragCompleted;

            }



            valueEditor = element.FindName("BitDepthValueEditor") as ValueEditor;

            if (valueEditor != null)

            {

                valueEditor.PreValueEdit -= OnPreValueEdit;

                valueEditor.ValueDragStarted -= OnValueEditorDragStarted;

                valueEditor.ValueDragCompleted -= OnValueEditorDragCompleted;

            }



            // The subscriptions made in the constructor are dropped on unload and restored when
            // the view is loaded again.
            effectItem.EffectProperty.Properties[0].PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SampleRateProperty_PropertyChanged);

            effectItem.EffectProperty.Properties[1].PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(BitDepthProperty_PropertyChanged);

        }





        /// <summary>
        /// Adds nothing to the base cleanup; the effect-property subscriptions are removed in
        /// OnDataTypeUIUnLoaded, not here.
        /// </summary>
        protected override void Dispose(bool disposing)

        {

            base.Dispose(disposing);

        }

        #endregion



        #region Membership data



        /// <summary>
        /// The effect whose property list backs every value this view model exposes; it is set once
        /// in the constructor.
        /// </summary>
        private EffectItemViewModel effectItem;

        #endregion





    }

}
