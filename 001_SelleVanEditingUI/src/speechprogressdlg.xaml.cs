/*
 * Progress window bound to a ProgressEventViewModel<int>; closing it is turned into a cancel
 * request until the owning code sets IsFinished.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using NVResources = SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public partial class SpeechProgressDlg : ToolWindow
    {
        public SpeechProgressDlg(ProgressEventViewModel<int> viewModel, Window owner = null)
        {
            InitializeComponent();

            Owner = owner == null ? AppSolution.MainWindow : owner;

            _viewModel = viewModel;
            DataContext = viewModel;
        }

        /// <summary>
        /// Must be set to true before calling Close, otherwise OnClosing cancels the close and the
        /// window stays open.
        /// </summary>
        public bool IsFinished { get; set; }

        // The 'x' on the title-bar ToolWindow is ignored (routes through the Cancel command) unless the dialog has already finished.
        protected override void OnClosing(CancelEventArgs e)
        {
            if (IsFinished)
            {
                base.OnClosing(e);
                return;
            }

            e.Cancel = true;
            // Deferred through the dispatcher so the cancel command runs after the Closing event
            // has returned, and only when the view model allows cancelling.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_viewModel != null && _viewModel.IsCancelEnabled && _viewModel.CancelCommand != null
                    && _viewModel.CancelCommand.CanExecute(null))
                {
                    _viewModel.CancelCommand.Execute(null);
                }
            }));
        }

        private ProgressEventViewModel<int> _viewModel;
    }
}
