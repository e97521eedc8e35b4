/*
 * Modal-style progress window. Its owner defaults to the application's main window when none is
 * given. Until IsFinished is set to true, any attempt to close it is cancelled and turned into a
 * cancel request. That request is posted to the dispatcher, so it runs after the closing handler
 * returns. It invokes the cancel command of a ProgressEventViewModel<int> data context only when
 * cancelling is enabled and the command can execute. Code that ends the work must set IsFinished
 * before calling Close, or the window stays open.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SelleVan.Common;
using System.ComponentModel;
using SelleVan.NVResources;
using System.Windows.Interop;
using System.Windows.Shell;
using Ellemex.Framework.UXLibrary.Controls;
using Ellemex.Framework.UXLibrary.Dialogs;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for ProgressDlg.xaml
    /// </summary>
    public partial class ProgressDlg : ToolWindow
    {
        public ProgressDlg(Window owner = null)
        {
            InitializeComponent();
            Owner = owner == null ? AppSolution.MainWindow : owner;
        }

        public Boolean IsFinished { get; set; }

        /// <summary>
        /// Replaces the progress caption with the localized optimizing text and makes it visible.
        /// </summary>
        public void ShowOptimizeUI()
        {
            ProgressContext.Text = Strings.GetString("idsOptimizing");
            ProgressContext.Visibility = Visibility.Visible;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (IsFinished == true)
            {
                base.OnClosing(e);
                return;
            }
            
            e.Cancel = true;
            Dispatcher.BeginInvoke(new Action(() => 
            {
                if (DataContext != null && DataContext is ProgressEventViewModel<int>)
                {
                    ProgressEventViewModel<int> progressVM = this.DataContext as ProgressEventViewModel<int>;
                    if (progressVM.IsCancelEnabled && progressVM.CancelCommand != null && progressVM.CancelCommand.CanExecute(null))
                    {
                        progressVM.CancelCommand.Execute(null);
                    }
                }
            }));
        }
    }
}
