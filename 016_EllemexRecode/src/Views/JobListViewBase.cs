/*
 * Base user control for job list views, tying the view to a view model of type T taken from its
 * DataContext when the control loads. On load it finds the list's ScrollViewer, watches the view
 * model's OverlayIsActive property and listens for focus requests. On unload it removes those
 * subscriptions again. Property changes of the view itself are reported through
 * INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Views
{
    public class JobListViewBase<T> : UserControl, INotifyPropertyChanged where T : JobListVMBase
    {
        private DependencyPropertyDescriptor _dpdOverlayIsActive;
        private ScrollViewer _scrollViewer;
        private T _viewModel;

        #region Constructor

        public JobListViewBase()
        {
            PropertyChanged += delegate { };

            // In the designer no view model exists, so no load or unload handlers are attached.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            
            Loaded += delegate
            {
                // Searches inside the element named "JobsList" when present, otherwise inside the
                // whole control.
                JobListScrollViewer = Helper.UIHelper.Utils.FindChild<ScrollViewer>((FindName("JobsList") as Visual) ?? this);
                ViewModel = DataContext as T;
                // Observes OverlayIsActive on this specific view model instance; the Unloaded
                // handler must remove the subscription with the same instance.
                _dpdOverlayIsActive = DependencyPropertyDescriptor.FromProperty(MainVMBase.OverlayIsActiveProperty, typeof(JobListVMBase));
                _dpdOverlayIsActive.AddValueChanged(ViewModel, OnOverlayVisibilityChanged);
                ViewModel.MoveFocusToDefaultButtonEvent += OnFocusDefaultButton;
            };

            Unloaded += delegate
            {
                _dpdOverlayIsActive.RemoveValueChanged(ViewModel, OnOverlayVisibilityChanged);
                _dpdOverlayIsActive = null;
                ViewModel.MoveFocusToDefaultButtonEvent -= OnFocusDefaultButton;
            };
        }

        #endregion

        #region Public Properties

        public ScrollViewer JobListScrollViewer
        {
            get { return _scrollViewer; }

            set
            {
                if (value != _scrollViewer)
                {
                    _scrollViewer = value;
                    ReportPropertyChanged("JobListScrollViewer");
                }
            }
        }

        public T ViewModel
        {
            get { return _viewModel; }
            set
            {
                if (value != _viewModel)
                {
                    _viewModel = value;
                    ReportPropertyChanged("ViewModel");
                }
            }
        }

        #endregion

        #region Private Properties

        private void OnOverlayVisibilityChanged(object sender, EventArgs e)
        {
            // Closing the overlay also clears its type, so the next overlay starts without a stale
            // value.
            if (ViewModel.OverlayIsActive == false)
            {
                ViewModel.OverlayType = string.Empty;
            }
        }

        private void OnFocusDefaultButton(object sender, EventArgs args)
        {
            MoveFocusToDefaultButton("btnStartRippingJobs");
        }

        /// <summary>
        /// Looks the name up in this control first; if nothing is found, it tries once inside
        /// "JobListFooterButtons", and that nested call cannot recurse further because parent is
        /// set. If neither lookup finds the button, focus is unchanged.
        /// </summary>
        private void MoveFocusToDefaultButton(string name, FrameworkElement parent = null)
        {
            var defaultButton = (parent != null ? parent.FindName(name) : FindName(name)) as IInputElement;
            if (defaultButton == null && parent == null)
            {
                // Buttons stored in JobListFooterButtons
                var view = FindName("JobListFooterButtons") as FrameworkElement;
                if (view != null)
                {
                    MoveFocusToDefaultButton(name, view);
                }
            }

            if (defaultButton != null)
            {
                defaultButton.Focus();
            }
        }

        public void ReportPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged = delegate { };
    }
}
