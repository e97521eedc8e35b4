/*
 * Binds an effect's property panel to the effect's model. It exposes the enum, color and two
 * integer slots of effectItem.EffectProperty.Properties as bindable values, and it writes user
 * edits back inside History transactions. Model PropertyChanged events for the slots at indices 0,
 * 1, 4 and 5 are passed on as change notifications for the matching view-model properties, so the
 * UI and the model stay in step whichever side changes. A single edit through a setter opens and
 * commits its own history entry. A drag on a value editor opens one entry at drag start and
 * commits it at drag end, and isPartOfAction tells the setters to skip their own Start and Commit
 * in between.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Every member reads and writes the model by fixed index into EffectProperty.Properties, so
    /// the effect's slots must keep this order: 0 the enum mode, 1 the color, 4 the opacity long
    /// and 5 the strength long.
    /// </summary>
    public sealed class PillarBoxFillerPropertyViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// Filled from the enum property's Items on the first read of MotionBlurModeItems.
        /// </summary>
        private List<string> _motionBlurModeItems;
        /// <summary>
        /// Effect whose property list backs every value here; it is kept so Dispose can detach from
        /// the same model objects.
        /// </summary>
        private EffectItemViewModel effectItem;

        /// <summary>
        /// propertyEffectItem goes to the base. The slots at 0, 1, 4 and 5 must be DataModel
        /// instances, because the results of the as-casts below are dereferenced directly.
        /// </summary>
        public PillarBoxFillerPropertyViewModel(EffectItemViewModel effectItem, TreeViewItemViewModel propertyEffectItem)
            : base(propertyEffectItem)
        {
            this.effectItem = effectItem;

            (this.effectItem.EffectProperty.Properties[0] as DataModel).PropertyChanged += PropertyModeViewModel_PropertyChanged;
            (this.effectItem.EffectProperty.Properties[1] as DataModel).PropertyChanged += PropertyColorViewModel_PropertyChanged;
            (this.effectItem.EffectProperty.Properties[4] as DataModel).PropertyChanged += PropertyOpticalViewModel_PropertyChanged;
            (this.effectItem.EffectProperty.Properties[5] as DataModel).PropertyChanged += PropertyStrengthViewModel_PropertyChanged;
        }

        /// <summary>
        /// Min and Max are read from the model on every access, so a bound slider always uses the
        /// range that the strength property currently holds.
        /// </summary>
        public int StrengthValueMin => ((FXPropertyLong)this.effectItem.EffectProperty.Properties[5]).Min;
        public int StrengthValueMax => ((FXPropertyLong)this.effectItem.EffectProperty.Properties[5]).Max;
        public int StrengthValue
        {
            set
            {
                // An equal value returns early, so rebinding the same number creates no history
                // entry.
                if (StrengthValue != value)
                {
                    // During a drag isPartOfAction is true and the transaction opened in
                    // OnStrengthValueEditorValueDragStarted is reused, so all intermediate values
                    // of one drag collapse into a single undo step.
                    if (!isPartOfAction)
                    {
                        History.Start(nameof(StrengthValue), EditingViewSolution.OnTimelineChanged);
                    }
                    ((FXPropertyLong)this.effectItem.EffectProperty.Properties[5]).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
            // The setter raises no notification itself; StrengthValue is announced by
            // PropertyStrengthViewModel_PropertyChanged when the model reports a Value change.
            get => ((FXPropertyLong)this.effectItem.EffectProperty.Properties[5]).Value;
        }

        public int OpacityValueMin => ((FXPropertyLong)this.effectItem.EffectProperty.Properties[4]).Min;
        public int OpacityValueMax => ((FXPropertyLong)this.effectItem.EffectProperty.Properties[4]).Max;
        public int OpacityValue
        {
            set
            {
                if (OpacityValue != value)
                {
                    // Same transaction rule as StrengthValue: outside a drag each accepted change
                    // is its own entry, and inside a drag the drag's entry absorbs it.
                    if (!isPartOfAction)
                    {
                        History.Start(nameof(OpacityValue), EditingViewSolution.OnTimelineChanged);
                    }
                    ((FXPropertyLong)this.effectItem.EffectProperty.Properties[4]).Value = value;
                    if (!isPartOfAction)
                    {
                        History.Commit();
                    }
                }
            }
            // The OpacityValue notification comes from PropertyOpticalViewModel_PropertyChanged,
            // not from the setter.
            get => ((FXPropertyLong)this.effectItem.EffectProperty.Properties[4]).Value;
        }

        public int MotionBlurModeIndex
        {
            get => ((FXPropertyEnum)this.effectItem.EffectProperty.Properties[0]).Value;
            set
            {
                // Unlike the integer setters, this one ignores isPartOfAction and always opens and
                // commits its own entry; no drag handler here writes this value.
                if (MotionBlurModeIndex != value)
                {
                    // Playback is paused before the history entry opens and the mode is written.
                    EditingViewSolution.PreivewView.MainPlayback.Pause();

                    History.Start(nameof(MotionBlurModeIndex), EditingViewSolution.OnTimelineChanged);
                    ((FXPropertyEnum)this.effectItem.EffectProperty.Properties[0]).Value = value;
                    // Raised inside the transaction before Commit;
                    // PropertyModeViewModel_PropertyChanged may raise the same name again when the
                    // model reports Value.
                    OnPropertyChanged(nameof(MotionBlurModeIndex));
                    History.Commit();
                }
            }
        }
        public List<string> MotionBlurModeItems
        {
            get
            {
                // Caches the reference returned on the first read; later reads return that
                // reference without going back to the property.
                if (_motionBlurModeItems == null)
                {
                    _motionBlurModeItems = ((FXPropertyEnum)this.effectItem.EffectProperty.Properties[0]).Items;
                }
                return _motionBlurModeItems;
            }
        }

        /// <summary>
        /// The stored color is mapped through UintToBrush, so a stored value that matches none of
        /// the four constants shows as Brush_G.
        /// </summary>
        public Brush SelectedLabel => UintToBrush(((FXPropertyColor)this.effectItem.EffectProperty.Properties[1]).Value);
        /// <summary>
        /// A new command object is built on each read, and its CanExecute always returns true.
        /// </summary>
        public ICommand ColorButtonSelectedCommand =>
            new DelegateCommand<object>(param =>
            {
                // param is read as the clicked swatch's Brush and converted back into the stored
                // color value.
                var rectangle = param as Brush;
                var value = BrushToUint(rectangle);

                EditingViewSolution.Current.History.Start("ColorButtonSelectedCommand", EditingViewSolution.OnTimelineChanged);
                ((FXPropertyColor)this.effectItem.EffectProperty.Properties[1]).Value = value;
                EditingViewSolution.Current.History.Commit();
                // Raised after Commit so that the bound swatch refreshes from the value now in the
                // model.
                OnPropertyChanged(nameof(SelectedLabel));
            },
            param => true);

        /// <summary>
        /// Stored color values paired one to one with the AssetPaletteHelper brushes. UintToBrush
        /// and BrushToUint translate between them, and the G pair is the fallback in both
        /// directions.
        /// </summary>
        private const uint Value_Brush_G = 0xFFFFFFFF;
        private const uint Value_Brush_H = 0xFFEFF1C0;
        private const uint Value_Brush_I = 0xFFD0DFF6;
        private const uint Value_Brush_J = 0xFFECECEC;
        /// <summary>
        /// Example: a stored 0xFF000000 matches no constant and yields Brush_G. Picking that swatch
        /// then writes Value_Brush_G, so an unrecognized color becomes G once the swatch is
        /// re-selected.
        /// </summary>
        private Brush UintToBrush(uint value)
        {
            if (Value_Brush_G == value)
            {
                return AssetPaletteHelper.Brush_G;
            }
            else if (Value_Brush_H == value)
            {
                return AssetPaletteHelper.Brush_H;
            }
            else if (Value_Brush_I == value)
            {
                return AssetPaletteHelper.Brush_I;
            }
            else if (Value_Brush_J == value)
            {
                return AssetPaletteHelper.Brush_J;
            }

            return AssetPaletteHelper.Brush_G;
        }

        /// <summary>
        /// WPF brushes inherit reference equality from DependencyObject, so only the exact
        /// AssetPaletteHelper instances match. Any other brush, even one of the same color, maps to
        /// Value_Brush_G.
        /// </summary>
        private uint BrushToUint(Brush brush)
        {
            if (brush.Equals(AssetPaletteHelper.Brush_G))
            {
                return Value_Brush_G;
            }
            else if (brush.Equals(AssetPaletteHelper.Brush_H))
            {
                return Value_Brush_H;
            }
            else if (brush.Equals(AssetPaletteHelper.Brush_I))
            {
                return Value_Brush_I;
            }
            else if (brush.Equals(AssetPaletteHelper.Brush_J))
            {
                return Value_Brush_J;
            }

            return Value_Brush_G;
        }

        /// <summary>
        /// sender is the loaded panel. Editors are looked up by name in its namescope, and an
        /// editor that is not found is skipped.
        /// </summary>
        protected override void OnDataTypeUILoaded(object sender)
        {
            var panelContainer = (FrameworkElement)sender;

            var StrengthValueEditor = panelContainer.FindName("StrengthValueEditor") as ValueEditor;
            if (StrengthValueEditor != null)
            {
                // OnPreValueEdit comes from the base class and is shared by both editors.
                StrengthValueEditor.PreValueEdit += OnPreValueEdit;

                // Drag start and drag end bracket one history transaction.
                StrengthValueEditor.ValueDragStarted += OnStrengthValueEditorValueDragStarted;
                StrengthValueEditor.ValueDragCompleted += OnStrengthValueEditorValueDragCompleted;
            }
            var OpacityValueEditor = panelContainer.FindName("OpacityValueEditor") as ValueEditor;
            if (OpacityValueEditor != null)
            {
                OpacityValueEditor.PreValueEdit += OnPreValueEdit;

                OpacityValueEditor.ValueDragStarted += OnOpacityValueEditorValueDragStarted;
                OpacityValueEditor.ValueDragCompleted += OnOpacityValueEditorValueDragCompleted;
            }
        }

        /// <summary>
        /// Mirrors OnDataTypeUILoaded. Without it, each reload would add another subscription, and
        /// one drag would then open and commit several transactions.
        /// </summary>
        protected override void OnDataTypeUIUnLoaded(object sender)
        {
            var panelContainer = (FrameworkElement)sender;

            var StrengthValueEditor = panelContainer.FindName("StrengthValueEditor") as ValueEditor;
            if (StrengthValueEditor != null)
            {
                StrengthValueEditor.PreValueEdit -= OnPreValueEdit;

                StrengthValueEditor.ValueDragStarted -= OnStrengthValueEditorValueDragStarted;
                StrengthValueEditor.ValueDragCompleted -= OnStrengthValueEditorValueDragCompleted;
            }
            var OpacityValueEditor = panelContainer.FindName("OpacityValueEditor") as ValueEditor;
            if (OpacityValueEditor != null)
            {
                OpacityValueEditor.PreValueEdit -= OnPreValueEdit;

                OpacityValueEditor.ValueDragStarted -= OnOpacityValueEditorValueDragStarted;
                OpacityValueEditor.ValueDragCompleted -= OnOpacityValueEditorValueDragCompleted;
            }
        }

        private void OnStrengthValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            // Set before History.Start so that every StrengthValue write during the drag skips the
            // setter's own Start and Commit.
            isPartOfAction = true;

            EditingViewSolution.PreivewView.MainPlayback.Pause();
            History.Start(nameof(StrengthValue), EditingViewSolution.OnTimelineChanged);
            // Listeners get ChangeStart for this effect's DataModel; the matching ChangeEnd is
            // published with the same arguments when the drag completes.
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.ChangeStart, effectItem.DataModel, 0));
            NotifyStartPropertyChange();
        }

        private void OnStrengthValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.ChangeEnd, effectItem.DataModel, 0));
            // Commit comes before the flag is cleared, so the last value written during the drag
            // still lands in this entry.
            History.Commit();

            isPartOfAction = false;
        }

        private void OnOpacityValueEditorValueDragStarted(object sender, RoutedEventArgs e)
        {
            // Same sequence as the strength drag, applied to the opacity editor.
            isPartOfAction = true;

            EditingViewSolution.PreivewView.MainPlayback.Pause();
            History.Start("OpticalValue", EditingViewSolution.OnTimelineChanged);
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.ChangeStart, effectItem.DataModel, 0));
            NotifyStartPropertyChange();
        }

        private void OnOpacityValueEditorValueDragCompleted(object sender, RoutedEventArgs e)
        {
            EditingSolution.GetEvent<PropertyValueChangeEvent>().Publish(new PropertyValueChangeEventArgs(ChangeStateAction.ChangeEnd, effectItem.DataModel, 0));
            // As with strength, the entry is committed before isPartOfAction is reset.
            History.Commit();

            isPartOfAction = false;
        }

        #region FXProperty update event
        private void PropertyColorViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes are passed on, which makes SelectedLabel re-evaluate UintToBrush;
            // other property names are ignored.
            switch (e.PropertyName)
            {
                case nameof(FXPropertyValue.Value):
                    OnPropertyChanged(nameof(SelectedLabel));
                    break;
            }
        }

        private void PropertyOpticalViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes are passed on, as an OpacityValue notification.
            switch (e.PropertyName)
            {
                case nameof(FXPropertyValue.Value):
                    OnPropertyChanged(nameof(OpacityValue));
                    break;
            }
        }

        private void PropertyStrengthViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes are passed on, as a StrengthValue notification.
            switch (e.PropertyName)
            {
                case nameof(FXPropertyValue.Value):
                    OnPropertyChanged(nameof(StrengthValue));
                    break;
            }
        }

        private void PropertyModeViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes are passed on, so a mode changed on the model side updates the
            // bound selection.
            switch (e.PropertyName)
            {
                case nameof(FXPropertyValue.Value):
                    OnPropertyChanged(nameof(MotionBlurModeIndex));
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The model PropertyChanged handlers attached in the constructor are detached here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // While subscribed, each model's PropertyChanged delegate keeps this view model
            // reachable, so the handlers are removed on the disposing path.
            if (disposing)
            {
                (this.effectItem.EffectProperty.Properties[0] as DataModel).PropertyChanged -= PropertyModeViewModel_PropertyChanged;
                (this.effectItem.EffectProperty.Properties[1] as DataModel).PropertyChanged -= PropertyColorViewModel_PropertyChanged;
                (this.effectItem.EffectProperty.Properties[4] as DataModel).PropertyChanged -= PropertyOpticalViewModel_PropertyChanged;
                (this.effectItem.EffectProperty.Properties[5] as DataModel).PropertyChanged -= PropertyStrengthViewModel_PropertyChanged;
            }
            // Base cleanup runs after detaching, whether disposing is true or false.
            base.Dispose(disposing);
        }
    }
}
