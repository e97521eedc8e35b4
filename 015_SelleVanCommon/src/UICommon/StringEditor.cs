/*
 * TextBox that edits a numeric Value kept between Minimum and Maximum and, when templated inside a
 * ValueEditor, sends wheel and arrow-key steps to it as commands. Committing, by Return or by
 * losing focus or keyboard focus while IsEditing, passes Text to the virtual SetTextToValue,
 * raises ValueEditor.ValueTextInputEvent when Value changed, and clears IsEditing; Escape clears
 * IsEditing without committing. A right-click sets a flag so the next focus loss, caused by the
 * context menu, does not commit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelleVan.Common
{
    public class StringEditor : TextBox
    {
        /// <summary>
        /// Set on right-button release and cleared by whichever focus-loss handler runs next.
        /// </summary>
        private bool contextMenuOpening;

        public StringEditor()
        {
            // Focusing and selecting on load lets typing replace the whole value at once.
            this.Loaded += (a, b)=>{
                this.Focus();
                this.SelectAll();
            };
        }

        #region DependencyProperty

        public static readonly DependencyProperty IsEditingProperty =
           DependencyProperty.Register("IsEditing", typeof(bool), typeof(StringEditor), new UIPropertyMetadata(false));

        public static readonly DependencyProperty MinimumProperty =
           DependencyProperty.Register("Minimum", typeof(double), typeof(StringEditor), new UIPropertyMetadata(0.00));

        public static readonly DependencyProperty MaximumProperty =
           DependencyProperty.Register("Maximum", typeof(double), typeof(StringEditor), new UIPropertyMetadata(100.00));

        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register("Value", typeof(double), typeof(StringEditor), new UIPropertyMetadata(0.0, null, new CoerceValueCallback(OnCoerceValue)));

        public static readonly DependencyProperty SmallChangeProperty =
           DependencyProperty.Register("SmallChange", typeof(double), typeof(StringEditor), new UIPropertyMetadata(1.0));

        public static readonly DependencyProperty LargeChangeProperty =
           DependencyProperty.Register("LargeChange", typeof(double), typeof(StringEditor), new UIPropertyMetadata((double)5));

        public static readonly DependencyProperty PrecisionProperty =
           DependencyProperty.Register("Precision", typeof(uint), typeof(StringEditor), new UIPropertyMetadata((uint)0));

        #endregion  DependencyProperty


        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }

            set
            {
                // Out-of-range values are dropped silently rather than clamped; SetValue calls
                // made elsewhere still go through OnCoerceValue.
                if (value >= this.Minimum && value <= this.Maximum )
                {
                    SetValue(ValueProperty, value);
                }
            }
        }

        private static object OnCoerceValue(DependencyObject d, object baseValue)
        {
            StringEditor control = (StringEditor)d;
            double newV = (double)baseValue;
            // Outside a ValueEditor template even an in-range value is rejected and the current
            // Value returned, so Value cannot change there.
            if (newV >= control.Minimum && newV <= control.Maximum && control.TemplatedParent is ValueEditor)
            {
                return ((ValueEditor)control.TemplatedParent).AdjustValue(newV);
            }
            else
            {
                return control.Value;
            }
        }

        public double SmallChange
        {
            get { return (double)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        public double LargeChange
        {
            get { return (double)GetValue(LargeChangeProperty); }
            set { SetValue(LargeChangeProperty, value); }
        }

        public uint Precision
        {
            get { return (uint)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            this.contextMenuOpening = true;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (this.contextMenuOpening)
            {
                this.contextMenuOpening = false;
                return;//not focusfrom mouse 
            }
            if ( IsEditing )
            {
                // IsEditing is cleared even when the text fails to parse, so a bad entry is
                // dropped rather than kept for another try.
                double oldValue = Value;
                this.SetTextToValue(this.Text);
                if (oldValue != Value)
                    this.RaiseValueEditorTextInput();
                IsEditing = false;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (this.contextMenuOpening)
            {
                this.contextMenuOpening = false;
                return;//not focusfrom mouse 
            }
            if (IsEditing)
            {
                double oldValue = Value;
                this.SetTextToValue(this.Text);
                if (oldValue != Value)
                    this.RaiseValueEditorTextInput();
                IsEditing = false;
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (TemplatedParent is ValueEditor)
            {
                // The division is done on integers before widening to double, so a delta of 60
                // gives 0 steps and -240 gives -2; two notches up with Shift and LargeChange 5 add
                // 10.
                double dif = e.Delta / 120;
                double change = 0;
                // Modifiers must be exactly Shift, so Shift with Ctrl takes the small step.
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    change = dif * LargeChange;
                }
                else
                {
                    change = dif * SmallChange;
                }
                // The target value is passed to the ValueEditor command instead of being set here,
                // so range checks and adjustment happen there.
                ValueEditorUtils.ExecuteCommand(ValueEditor.ChangeValue, (IInputElement)TemplatedParent, Value + change);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (TemplatedParent is ValueEditor)
            {
                bool shift = false;
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    shift = true;
                }
                IInputElement valueEditor = TemplatedParent as IInputElement;

                switch (e.Key)
                {
                    case Key.Up:
                        if (shift)
                            ValueEditorUtils.ExecuteCommand(ValueEditor.IncreaseLarge, valueEditor, null);
                        else
                            ValueEditorUtils.ExecuteCommand(ValueEditor.IncreaseSmall, valueEditor, null);
                        break;

                    case Key.Down:
                        if (shift)
                            ValueEditorUtils.ExecuteCommand(ValueEditor.DecreaseLarge, valueEditor, null);
                        else
                            ValueEditorUtils.ExecuteCommand(ValueEditor.DecreaseSmall, valueEditor, null);
                        break;

                    // Same commit sequence as on focus loss.
                    case Key.Return:
                        {
                            double oldValue = Value;
                            this.SetTextToValue(this.Text);
                            if (oldValue != Value)
                                this.RaiseValueEditorTextInput();
                            IsEditing = false;
                        }
                        break;

                    case Key.Escape:
                        IsEditing = false;
                        break;
                    case Key.Space:
                        // Space is marked handled; other keys, Up and Down included, are left
                        // unhandled for the text box.
                        e.Handled = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Parses with double.TryParse; text that is not a number, out of range, or outside a
        /// ValueEditor template leaves Value unchanged.
        /// </summary>
        protected virtual void SetTextToValue(string str)
        {
            double doubleVal = 0.0;
            if( double.TryParse( str, out doubleVal ) )
            {
                if (doubleVal >= this.Minimum && doubleVal <= this.Maximum && TemplatedParent is ValueEditor)
                {
                    this.Value = ((ValueEditor)TemplatedParent).AdjustValue(doubleVal);
                }
            }
        }

        private void RaiseValueEditorTextInput()
        {
            if (ValueEditor.ValueTextInputEvent != null)
            { 
                // The event is raised from this text box with the templated parent as its source.
                this.RaiseEvent(new RoutedEventArgs(ValueEditor.ValueTextInputEvent, (ValueEditor)TemplatedParent));
            }
        }
    }
}
