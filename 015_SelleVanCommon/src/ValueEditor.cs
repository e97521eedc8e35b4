/*
 * A numeric range control whose value changes only through routed commands. ChangeValue sets a
 * given double, and the four step commands add or subtract SmallChange or LargeChange. Each change
 * first asks CanEdit, which raises PreValueEdit and reads the ShouldStopValueEdit flag that
 * handlers may set; the new value is then clamped by AdjustValue. Thumb drags inside the control
 * are turned into the editor's own ValueDragStarted and ValueDragCompleted events. Text input and
 * keyboard focus raise ValueTextInput and ValueEditStart, so listeners can tell a typed edit from
 * a dragged one.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// Numeric editor control: its template holds a <see cref="StringEditor"/> for typing and thumbs
    /// for dragging. The value changes through its commands, each step kept within Minimum..Maximum.
    /// Before any change PreValueEdit is raised; a handler that sets ShouldStopValueEdit stops that change.
    /// </summary>
    public class ValueEditor : RangeBase
    {
        /// <summary>
        /// ChangeValue takes the new value as its CommandParameter and acts only when that
        /// parameter is a boxed double; the step commands ignore their parameter.
        /// </summary>
        public static readonly RoutedCommand ChangeValue = new RoutedCommand("ChangeValue", typeof(ValueEditor));
        public static readonly RoutedCommand IncreaseSmall = new RoutedCommand("IncreaseSmall", typeof(ValueEditor));
        public static readonly RoutedCommand IncreaseLarge = new RoutedCommand("IncreaseLarge", typeof(ValueEditor));
        public static readonly RoutedCommand DecreaseSmall = new RoutedCommand("DecreaseSmall", typeof(ValueEditor));
        public static readonly RoutedCommand DecreaseLarge = new RoutedCommand("DecreaseLarge", typeof(ValueEditor));

        /// <summary>
        /// All five events bubble, so a parent element can handle them for every editor below it.
        /// </summary>
        public static readonly RoutedEvent ValueTextInputEvent = EventManager.RegisterRoutedEvent(
            "ValueTextInput", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueEditor));
        public static readonly RoutedEvent PreValueEditEvent = EventManager.RegisterRoutedEvent(
            "PreValueEdit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueEditor));
        public static readonly RoutedEvent ValueDragStartedEvent = EventManager.RegisterRoutedEvent(
            "ValueDragStarted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueEditor));
        public static readonly RoutedEvent ValueDragCompletedEvent = EventManager.RegisterRoutedEvent(
            "ValueDragCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueEditor));
        public static readonly RoutedEvent ValueEditStartEvent = EventManager.RegisterRoutedEvent(
            "ValueEditStart", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ValueEditor));

        /// <summary>
        /// Class-level bindings and handlers apply to every instance without any per-instance
        /// CommandBindings, so the commands work wherever the editor is the command target.
        /// </summary>
        static ValueEditor()
        {
            CommandManager.RegisterClassCommandBinding(typeof(ValueEditor), new CommandBinding(ChangeValue, OnChangeValue));
            // The sender is the editor the command was routed to; the decrease bindings negate the
            // change, so DecreaseLarge with LargeChange 10 calls Step(-10).
            CommandManager.RegisterClassCommandBinding(typeof(ValueEditor), new CommandBinding(IncreaseSmall, (s, e) => ((ValueEditor)s).Step(((ValueEditor)s).SmallChange)));
            CommandManager.RegisterClassCommandBinding(typeof(ValueEditor), new CommandBinding(IncreaseLarge, (s, e) => ((ValueEditor)s).Step(((ValueEditor)s).LargeChange)));
            CommandManager.RegisterClassCommandBinding(typeof(ValueEditor), new CommandBinding(DecreaseSmall, (s, e) => ((ValueEditor)s).Step(-((ValueEditor)s).SmallChange)));
            CommandManager.RegisterClassCommandBinding(typeof(ValueEditor), new CommandBinding(DecreaseLarge, (s, e) => ((ValueEditor)s).Step(-((ValueEditor)s).LargeChange)));
            // Thumb drag events bubble up from the control's template; these class handlers catch
            // them and re-raise them as the editor's own drag events.
            EventManager.RegisterClassHandler(typeof(ValueEditor), Thumb.DragStartedEvent, new DragStartedEventHandler(OnThumbDragStarted));
            EventManager.RegisterClassHandler(typeof(ValueEditor), Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnThumbDragCompleted));
        }

        public event RoutedEventHandler PreValueEdit
        {
            add { AddHandler(PreValueEditEvent, value); }
            remove { RemoveHandler(PreValueEditEvent, value); }
        }

        public event RoutedEventHandler ValueDragStarted
        {
            add { AddHandler(ValueDragStartedEvent, value); }
            remove { RemoveHandler(ValueDragStartedEvent, value); }
        }

        public event RoutedEventHandler ValueDragCompleted
        {
            add { AddHandler(ValueDragCompletedEvent, value); }
            remove { RemoveHandler(ValueDragCompletedEvent, value); }
        }

        /// <summary>
        /// Raised when text is typed into the editor (the value is being typed in rather than dragged).
        /// </summary>
        public event RoutedEventHandler ValueTextInput
        {
            add { AddHandler(ValueTextInputEvent, value); }
            remove { RemoveHandler(ValueTextInputEvent, value); }
        }

        /// <summary>
        /// Raised when the editor gets the keyboard focus: a typed edit of the value starts.
        /// </summary>
        public event RoutedEventHandler ValueEditStart
        {
            add { AddHandler(ValueEditStartEvent, value); }
            remove { RemoveHandler(ValueEditStartEvent, value); }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            // Raised after the base handler on each previewed text composition and without marking
            // it handled, so the typed text still reaches the inner element.
            RaiseEvent(new RoutedEventArgs(ValueTextInputEvent, this));
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Keyboard focus events bubble, so this also runs when focus lands on an element
            // inside the editor; moving focus between inner elements raises ValueEditStart again.
            RaiseEvent(new RoutedEventArgs(ValueEditStartEvent, this));
        }

        /// <summary>
        /// Set by a PreValueEdit handler to stop the change about to be made.
        /// </summary>
        public bool ShouldStopValueEdit { get; set; }

        /// <summary>
        /// The value kept within Minimum..Maximum.
        /// </summary>
        public double AdjustValue(double value)
        {
            // Clamps from both sides: with Minimum 0 and Maximum 10, an input of 12 gives 10 and
            // an input of -3 gives 0.
            return Math.Max(Minimum, Math.Min(Maximum, value));
        }

        /// <summary>
        /// Handlers run synchronously inside RaiseEvent. Clearing the flag beforehand stops a stale
        /// true from blocking this edit, and clearing it afterwards leaves it false for the next
        /// one.
        /// </summary>
        private bool CanEdit()
        {
            ShouldStopValueEdit = false;
            RaiseEvent(new RoutedEventArgs(PreValueEditEvent, this));
            bool stop = ShouldStopValueEdit;
            ShouldStopValueEdit = false;
            return !stop;
        }

        private void Step(double change)
        {
            if (CanEdit())
            {
                // The step is applied to the current Value and then clamped: Value 9.5 plus
                // SmallChange 1 with Maximum 10 ends at 10, not 10.5.
                Value = AdjustValue(Value + change);
            }
        }

        private static void OnChangeValue(object sender, ExecutedRoutedEventArgs e)
        {
            ValueEditor editor = (ValueEditor)sender;
            // A parameter that is not a double, such as an int or a string, does nothing; because
            // && short-circuits, PreValueEdit is not raised in that case either.
            if (e.Parameter is double && editor.CanEdit())
            {
                editor.Value = editor.AdjustValue((double)e.Parameter);
            }
        }

        private static void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            ValueEditor editor = (ValueEditor)sender;
            // The event is raised with the editor as its source, not the thumb, so listeners see
            // which editor is being dragged.
            editor.RaiseEvent(new RoutedEventArgs(ValueDragStartedEvent, editor));
        }

        private static void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            ValueEditor editor = (ValueEditor)sender;
            editor.RaiseEvent(new RoutedEventArgs(ValueDragCompletedEvent, editor));
        }
    }
}
