/*
 * Code-behind for the options tool window. It creates an OptionsDialogVM that receives this
 * window, makes it the DataContext, and forwards button clicks to it. OK saves and closes, Reset
 * resets, and Cancel only closes. The view model's request to focus the default button is handled
 * only between Loaded and Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using Ellemex.Recode.Helper;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Interaction logic for OptionsDlg.xaml
    /// </summary>
    public partial class OptionsDlg : Ellemex.Framework.UXLibrary.Controls.ToolWindow
    {
        /// <summary>
        /// These fields carry a CA1823 suppression because nothing in this code-behind reads them.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button btnReset;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Button btnCancel;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Control button1;

        public OptionsDialogVM OptionsDialogViewModel { get; private set; }

        public OptionsDlg()
        {
            InitializeComponent();
            // The view model is built after InitializeComponent and becomes the DataContext on the
            // next line, so the XAML bindings resolve against it.
            OptionsDialogViewModel = new OptionsDialogVM(this);
            DataContext = OptionsDialogViewModel;
            Loaded += self_Loaded;
            Unloaded += self_Unloaded;
        }

        private void self_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded and removing on Unloaded means the view model holds this
            // handler only while the window is loaded. A window that loads again subscribes again.
            OptionsDialogViewModel.MoveFocusToDefaultButtonEvent += new Ellemex.Recode.CommonContracts.MoveFocusToDefaultButton(MovedFocusToDefaultButton);
        }

        private void self_Unloaded(object sender, RoutedEventArgs e)
        {
            // A fresh delegate instance still removes the earlier subscription, because delegate
            // equality compares the target and the method.
            OptionsDialogViewModel.MoveFocusToDefaultButtonEvent -= new Ellemex.Recode.CommonContracts.MoveFocusToDefaultButton(MovedFocusToDefaultButton);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The save runs only on this path; Cancel closes without calling SaveOptions.
            OptionsDialogViewModel.SaveOptions();
            this.Close();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            OptionsDialogViewModel.ResetOptions();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Asks the view model to apply permanent changes. Unlike btnOk_Click, it does not call
        /// SaveOptions.
        /// </summary>
        private void DialogClosed(object sender, EventArgs e)
        {
            OptionsDialogViewModel.ApplyPermanentChanges();
        }
        private void MovedFocusToDefaultButton(object sender, EventArgs args)
        {
            // Runs whenever the view model raises MoveFocusToDefaultButtonEvent and moves keyboard
            // focus to the OK button.
            btnOk.Focus();
        }

    }
}
