/*
 * Builds the timeline's tool buttons in code and keeps the chosen tool in the SelectedTool
 * dependency property, which defaults to Standard. A click on a plain tool button sets that
 * property. The change callback then re-raises the change as the SelectToolChanged event, carrying
 * the old and new tool. The magnet button runs a timeline command instead and never changes
 * SelectedTool.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The timeline's tool buttons (standard, cutter, slip, roll, marquee, magnet): keeps the
    /// selected tool and tells when it changes.
    /// </summary>
    public class ToolGroupBox : ContentControl
    {
        /// <summary>
        /// Gives handlers the box and the property change arguments, whose OldValue and NewValue
        /// are ToolButtonValue values.
        /// </summary>
        public delegate void SelectToolChangedEventHandler(DependencyObject sender, DependencyPropertyChangedEventArgs e);

        public static readonly DependencyProperty SelectedToolProperty = DependencyProperty.Register("SelectedTool", typeof(ToolButtonValue),
            typeof(ToolGroupBox), new FrameworkPropertyMetadata(ToolButtonValue.Standard, OnSelectedToolChanged));

        public event SelectToolChangedEventHandler SelectToolChanged;

        /// <summary>
        /// The plain tool buttons: each sets its tool as SelectedTool; the magnet toggles snapping
        /// through the timeline's SelectMagnetCommand.
        /// </summary>
        public ToolGroupBox()
        {
            WrapPanel buttons = new WrapPanel();
            AddToolButton(buttons, "Standard", ToolButtonValue.Standard);
            AddToolButton(buttons, "Cutter", ToolButtonValue.Cutter);
            AddToolButton(buttons, "Slip", ToolButtonValue.Slip);
            AddToolButton(buttons, "Roll", ToolButtonValue.Roll);
            AddToolButton(buttons, "Marquee", ToolButtonValue.SelectRectangular);
            // This button has no click handler, so pressing it leaves SelectedTool as it was.
            buttons.Children.Add(new Button { Content = "Magnet", Command = TimelineCommands.SelectMagnetCommand });
            Content = buttons;
        }

        public ToolButtonValue SelectedTool
        {
            get { return (ToolButtonValue)GetValue(SelectedToolProperty); }
            set { SetValue(SelectedToolProperty, value); }
        }

        private void AddToolButton(Panel buttons, string name, ToolButtonValue tool)
        {
            Button button = new Button { Content = name };
            // Each handler captures its own tool argument. Clicking the tool that is already
            // selected sets an equal value, so WPF does not run the change callback and no event
            // is raised.
            button.Click += delegate { SelectedTool = tool; };
            buttons.Children.Add(button);
        }

        private static void OnSelectedToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolGroupBox box = (ToolGroupBox)d;
            // With no subscribers the change is stored but not reported anywhere.
            if (box.SelectToolChanged != null)
            {
                box.SelectToolChanged(box, e);
            }
        }
    }
}
