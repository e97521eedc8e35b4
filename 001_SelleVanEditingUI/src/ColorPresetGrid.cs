/*
 * A Grid that turns mouse enter and leave into bindable commands and tells its data context
 * whether the pointer is over it, when that context implements IRealTimeApply. On enter it sets
 * MouseEntered to true and then runs the enter command. On leave it sets MouseEntered to false and
 * then either runs the leave command or, if ClickApplied was set in the meantime, resets that flag
 * and skips the command once. Those two flags on the view model are the only state the grid shares
 * with it.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
   public class ColorPresetGrid: Grid
   {
        /// <summary>
        /// Registered as dependency properties so that the commands and their parameters can be set
        /// by binding. All four default to null.
        /// </summary>
        public static readonly DependencyProperty MouseEnterCommandProperty = DependencyProperty.Register("MouseEnterCommand", typeof(System.Windows.Input.ICommand), typeof(ColorPresetGrid), new PropertyMetadata(null));
        public static readonly DependencyProperty MouseEnterCommandParameterProperty = DependencyProperty.Register("MouseEnterCommandParameter", typeof(object), typeof(ColorPresetGrid), new PropertyMetadata(null));
        public static readonly DependencyProperty MouseLeaveCommandProperty = DependencyProperty.Register("MouseLeaveCommand", typeof(System.Windows.Input.ICommand), typeof(ColorPresetGrid), new PropertyMetadata(null));
        public static readonly DependencyProperty MouseLeaveCommandParameterProperty = DependencyProperty.Register("MouseLeaveCommandParameter", typeof(object), typeof(ColorPresetGrid), new PropertyMetadata(null));

        static ColorPresetGrid()
        {
            // Makes style lookup use a style keyed to ColorPresetGrid rather than the one
            // inherited from Grid.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPresetGrid), new FrameworkPropertyMetadata(typeof(ColorPresetGrid)));
        }

        public System.Windows.Input.ICommand MouseEnterCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(MouseEnterCommandProperty); }
            set { SetValue(MouseEnterCommandProperty, value); }
        }

        public object MouseEnterCommandParameter
        {
            get { return GetValue(MouseEnterCommandParameterProperty); }
            set { SetValue(MouseEnterCommandParameterProperty, value); }
        }
        public System.Windows.Input.ICommand MouseLeaveCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(MouseLeaveCommandProperty); }
            set { SetValue(MouseLeaveCommandProperty, value); }
        }

        public object MouseLeaveCommandParameter
        {
            get { return GetValue(MouseLeaveCommandParameterProperty); }
            set { SetValue(MouseLeaveCommandParameterProperty, value); }
        }
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // MouseEntered is set before the command runs, so a command that checks it, such as
            // ColorOverCommand, sees true during this call.
            IRealTimeApply viewModel = this.DataContext as IRealTimeApply;
            if (viewModel != null)
            {
                viewModel.MouseEntered = true;
            }
            if (MouseEnterCommand.CanExecute(MouseEnterCommandParameter))
            {
                MouseEnterCommand.Execute(MouseEnterCommandParameter);
            }
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // MouseEntered is cleared before the leave command is considered.
            IRealTimeApply viewModel = this.DataContext as IRealTimeApply;
            if (viewModel != null)
            {
                viewModel.MouseEntered = false;
            }
            // The leave command is considered only when the data context implements IRealTimeApply
            // and the command reports that it can execute.
            if (viewModel != null && MouseLeaveCommand.CanExecute(MouseLeaveCommandParameter))
            {
                // A click made while hovering makes this leave skip the command and reset
                // ClickApplied. The skip covers one leave only, and the next leave runs the
                // command again.
                if (viewModel.ClickApplied == false)
                {
                    MouseLeaveCommand.Execute(MouseLeaveCommandParameter);
                }
                else
                {
                    viewModel.ClickApplied = false;
                }
            }
        }
    }
}
