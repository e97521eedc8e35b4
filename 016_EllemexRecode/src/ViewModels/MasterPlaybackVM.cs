using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// Base of the playback views (preview and basic editing of a job's media source): the
    /// source, its titles and the one playing, the player controller, and leaving the view with
    /// or without the edits.
    /// </summary>
    public abstract class MasterPlaybackVM : MainVMBase
    {
        private IMediaSource _mediaSource;
        private bool _isEditMode;
        private PttItem _currentlyPlayingTitle;
        private GenericPlaybackController _controller;
        private ObservableCollection<PttItem> _titles = new ObservableCollection<PttItem>();
        private INotifyPropertyChanged _observedJob;
        private RelayCommand _acceptCommand;
        private RelayCommand _cancelCommand;
        private VideoTrimVM _trimVM;
        private VideoRotateVM _rotateVM;
        private PlaybackSelectionVM _selectionVM;

        /// <summary>
        /// Trimming of the playing title (or the source) in edit mode.
        /// </summary>
        public VideoTrimVM TrimVM
        {
            get { return _trimVM; }
            private set
            {
                _trimVM = value;
                ReportPropertyChanged("TrimVM");
            }
        }

        /// <summary>
        /// Turning of the source in edit mode.
        /// </summary>
        public VideoRotateVM RotateVM
        {
            get { return _rotateVM; }
            private set
            {
                _rotateVM = value;
                ReportPropertyChanged("RotateVM");
            }
        }

        /// <summary>
        /// The choice of title, audio track and subtitle.
        /// </summary>
        public PlaybackSelectionVM SelectionVM
        {
            get { return _selectionVM; }
            private set
            {
                _selectionVM = value;
                ReportPropertyChanged("SelectionVM");
            }
        }

        /// <summary>
        /// The media source played.
        /// </summary>
        public IMediaSource MediaSource
        {
            get { return _mediaSource; }
            set
            {
                _mediaSource = value;
                ReportPropertyChanged("MediaSource");
                MediaSourceChanged();
            }
        }

        /// <summary>
        /// True when the source is edited (trim, rotate), false for a plain preview.
        /// </summary>
        public bool IsEditMode
        {
            get { return _isEditMode; }
            set
            {
                _isEditMode = value;
                ReportPropertyChanged("IsEditMode");
            }
        }

        /// <summary>
        /// The titles of the source that can be played.
        /// </summary>
        public ObservableCollection<PttItem> Titles
        {
            get { return _titles; }
            set
            {
                _titles = value ?? new ObservableCollection<PttItem>();
                ReportPropertyChanged("Titles");
            }
        }

        public PttItem CurrentlyPlayingTitle
        {
            get { return _currentlyPlayingTitle; }
            set
            {
                if (_currentlyPlayingTitle == value)
                {
                    return;
                }
                _currentlyPlayingTitle = value;
                ReportPropertyChanged("CurrentlyPlayingTitle");
                if (TrimVM != null && value != null)
                {
                    TrimVM.ResetMediaItem(value);
                    TrimVM.SetDuration(TimeSpan.FromMilliseconds(value.Duration));
                }
                CurrentlyPlayingTitleChanged();
            }
        }

        /// <summary>
        /// The player of the view (made on first use, drawing into a window).
        /// </summary>
        public GenericPlaybackController Controller
        {
            get { return _controller ?? (_controller = CreateVideoPlaybackController(RenderingTargetType.WinHandle)); }
        }

        /// <summary>
        /// Leaves the view keeping the edits.
        /// </summary>
        public ICommand AcceptCommand
        {
            get { return _acceptCommand ?? (_acceptCommand = new RelayCommand(param => OnPlaybackDone(true))); }
        }

        /// <summary>
        /// Leaves the view dropping the edits.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => OnPlaybackDone(false))); }
        }

        public abstract GenericPlaybackController CreateVideoPlaybackController(RenderingTargetType renderingType);

        protected virtual void MediaSourceChanged()
        {
        }

        protected virtual void CurrentlyPlayingTitleChanged()
        {
        }

        /// <summary>
        /// Called when a property of the job being previewed changes.
        /// </summary>
        protected virtual void CurrentJobPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Ends the preview: the player stops; without accept the job's edits are put back.
        /// </summary>
        protected virtual void OnPlaybackDone(bool accept)
        {
            if (_controller != null)
            {
                _controller.Dispose();
                _controller = null;
            }
            JobVMBase job = Locator.Instance.MasterVM.CurrentJobViewModel;
            if (accept)
            {
                if (TrimVM != null)
                {
                    TrimVM.UpdateMediaItem();
                }
                if (RotateVM != null)
                {
                    RotateVM.UpdateMediaItem();
                }
                MediaContentJobVM contentJob = job as MediaContentJobVM;
                if (contentJob != null && IsEditMode)
                {
                    contentJob.OnVideoEdited();
                }
            }
            else if (job != null)
            {
                job.RestoreFromCache(true);
            }
        }

        /// <summary>
        /// Showing the view starts the preview of its source.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            if (MediaSource != null)
            {
                IMediaItem trimmed = (IMediaItem)CurrentlyPlayingTitle ?? MediaSource;
                TrimVM = new VideoTrimVM(trimmed, TimeSpan.FromMilliseconds(trimmed.Duration));
                RotateVM = new VideoRotateVM(MediaSource);
                SelectionVM = new PlaybackSelectionVM(this, false);
                Controller.Play(MediaSource, MediaSource.Rotate);
            }
            _observedJob = Locator.Instance.MasterVM.CurrentJobViewModel;
            if (_observedJob != null)
            {
                _observedJob.PropertyChanged += CurrentJobPropertyChangedHandler;
            }
        }

        protected override void OnDeactivated()
        {
            if (_observedJob != null)
            {
                _observedJob.PropertyChanged -= CurrentJobPropertyChangedHandler;
                _observedJob = null;
            }
            base.OnDeactivated();
        }
    }
}
