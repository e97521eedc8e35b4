/*
 * Turns mouse drags into an angle-based value. Pressing the left button captures the mouse and
 * raises ValueDragStarted. Every move while captured maps the pointer's angle around the control's
 * centre into the Minimum to Maximum range. Releasing ends the capture and raises
 * ValueDragCompleted. Mouse capture is the state that ties the three handlers together.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// A round dial for angle-like values (e.g. an effect's light source direction): dragging around the
    /// centre turns the value from Minimum (pointing right, 0 degrees) counter-clockwise through a full
    /// turn to Maximum. A drag is announced by ValueDragStarted and ValueDragCompleted, like ValueEditor's.
    /// </summary>
    public class ControlDial : RangeBase
    {
        public static readonly RoutedEvent ValueDragStartedEvent = EventManager.RegisterRoutedEvent(
            "ValueDragStarted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ControlDial));

        public static readonly RoutedEvent ValueDragCompletedEvent = EventManager.RegisterRoutedEvent(
            "ValueDragCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ControlDial));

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

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // If capture fails, no drag starts, no event is raised and the value is not changed.
            if (CaptureMouse())
            {
                RaiseEvent(new RoutedEventArgs(ValueDragStartedEvent, this));
                SetValueFromPoint(e.GetPosition(this));
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
            {
                SetValueFromPoint(e.GetPosition(this));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                RaiseEvent(new RoutedEventArgs(ValueDragCompletedEvent, this));
                e.Handled = true;
            }
        }

        private void SetValueFromPoint(Point point)
        {
            double dx = point.X - ActualWidth / 2;
            // Screen Y grows downward, so it is flipped to make angles run counter-clockwise.
            double dy = ActualHeight / 2 - point.Y;
            // At the exact centre the angle is undefined, so the value stays as it is.
            if (dx == 0 && dy == 0)
            {
                return;
            }
            double degrees = Math.Atan2(dy, dx) * 180 / Math.PI;
            // Atan2 gives -180 to 180 degrees, and adding 360 to negatives maps that to 0 to 360.
            // With the pointer straight down, -90 becomes 270, which gives a value of 270 when the
            // range is 0 to 360.
            if (degrees < 0)
            {
                degrees += 360;
            }
            // For example, with Minimum -180 and Maximum 180, the pointer straight up gives 90
            // degrees and a value of -180 + 360 * 90 / 360 = -90.
            Value = Minimum + (Maximum - Minimum) * degrees / 360;
        }
    }
}
