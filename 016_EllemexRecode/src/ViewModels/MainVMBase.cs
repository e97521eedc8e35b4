using System;
using System.Windows;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Base of the view models shown as a main view (home, job lists, playback): activation when
    /// the master view model selects it, leaving and cancelling back to the home view.
    /// </summary>
    public abstract class MainVMBase : ViewModelBase, IDisposable
    {
        public const string HomeViewMode = "MainViewMode.Home";

        /// <summary>
        /// Whether an overlay (job properties, import progress) is open on the view.
        /// </summary>
        public static readonly DependencyProperty OverlayIsActiveProperty = DependencyProperty.Register(
            "OverlayIsActive",
            typeof(bool),
            typeof(MainVMBase),
            new UIPropertyMetadata(false, (d, e) =>
            {
                ((MainVMBase)d).ReportPropertyChanged("OverlayIsActive");
                Locator.Instance.MasterVM.EnableOrDisableHomeButton();
            }));

        private bool _isActive;
        private string _title;
        private string _overlayType = string.Empty;

        /// <summary>
        /// Raised to move the focus to the view's default button.
        /// </summary>
        public event MoveFocusToDefaultButton MoveFocusToDefaultButtonEvent = delegate { };

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                ReportPropertyChanged("Title");
            }
        }

        /// <summary>
        /// True while an overlay (job properties) is open on this view.
        /// </summary>
        public bool OverlayIsActive
        {
            get { return (bool)GetValue(OverlayIsActiveProperty); }
            set { SetValue(OverlayIsActiveProperty, value); }
        }

        /// <summary>
        /// Which overlay the view shows (empty: none).
        /// </summary>
        public string OverlayType
        {
            get { return _overlayType; }
            set
            {
                _overlayType = value;
                ReportPropertyChanged("OverlayType");
            }
        }

        public void FireMoveFocusToDefaultButtonEvent()
        {
            MoveFocusToDefaultButtonEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set by the master view model when this view becomes or stops being the current one.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive == value)
                {
                    return;
                }
                _isActive = value;
                if (_isActive)
                {
                    OnActivated();
                }
                else
                {
                    OnDeactivated();
                }
                ReportPropertyChanged("IsActive");
            }
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        /// <summary>
        /// Whether the view may be left now.
        /// </summary>
        public virtual bool CanLeave()
        {
            return CanClose();
        }

        public virtual bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Leaves the view for the home view; false when the view can't be left.
        /// </summary>
        public virtual bool Cancel()
        {
            if (!CanLeave())
            {
                return false;
            }
            return Locator.Instance.MasterVM.TrySelectView(HomeViewMode);
        }

        public virtual void OnAppClosing()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool releaseManagedResources)
        {
        }
    }
}
