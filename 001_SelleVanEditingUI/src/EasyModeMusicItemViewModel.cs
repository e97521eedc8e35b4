using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// An audio item of the easy mode's music track: an audio item with its beat markers and the
    /// fades into and out of it.
    /// </summary>
    public class EasyModeMusicItemViewModel : EasyModeAudioItemViewModel
    {
        private bool _isDoubleFadeIn;
        private EasyModeTransitionItemViewModel _fadeOutTransition;

        public EasyModeMusicItemViewModel(VisualItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
        }

        /// <summary>
        /// The fade out of the item (the fade into the next item). One slot for the item's life, so
        /// the transition views can tell it by reference; it follows the model's fade out.
        /// </summary>
        public EasyModeTransitionItemViewModel FadeOutTransition
        {
            get
            {
                if (_fadeOutTransition == null)
                {
                    SourceItem source = DataModel as SourceItem;
                    _fadeOutTransition = new EasyModeTransitionItemViewModel(source == null ? null : source.FadeOutTransition, this);
                }
                return _fadeOutTransition;
            }
        }

        /// <summary>
        /// The item's view hands itself over here (not to ILoadedCommand, whose clicks select the
        /// clip a linked audio belongs to; a music item belongs to no clip).
        /// </summary>
        public ICommand LoadedCommand
        {
            get { return new DelegateCommand<object>(OnMusicLoaded); }
        }

        public ICommand UnLoadedCommand
        {
            get { return new DelegateCommand<object>(OnMusicUnLoaded); }
        }

        /// <summary>
        /// Set on the item that follows an inserted or removed item: its fade in is to be made again.
        /// </summary>
        public bool IsDoubleFadeIn
        {
            get { return _isDoubleFadeIn; }
            set
            {
                if (_isDoubleFadeIn != value)
                {
                    _isDoubleFadeIn = value;
                    OnPropertyChanged("IsDoubleFadeIn");
                }
            }
        }

        /// <summary>
        /// A seamless (looping) music piece fills the whole movie.
        /// </summary>
        public bool IsSeamless
        {
            get
            {
                AudioItem audio = DataModel as AudioItem;
                return audio != null && audio.IsSeamless;
            }
        }

        /// <summary>
        /// Takes the fade off: the fade in with the base behaviour, the fade out from the model.
        /// </summary>
        public void RemoveTransition(EasyModeTransitionItemViewModel transition)
        {
            SourceItem source = DataModel as SourceItem;
            if (transition == null || source == null)
            {
                return;
            }
            if (transition.DataModel != null && transition.DataModel == source.FadeOutTransition)
            {
                source.FadeOutTransition = null;
            }
            else
            {
                RemoveTransition();
            }
        }

        /// <summary>
        /// A fade out goes at the item's end; any other kind is put in as the item's fade in.
        /// </summary>
        public void AddTransition(TransitionItem transition, TransitionType type)
        {
            if (transition == null)
            {
                return;
            }
            transition.TransitionType = type;
            SourceItem source = DataModel as SourceItem;
            if ((type == TransitionType.FadeOut || type == TransitionType.AlphaFadeOut) && source != null)
            {
                source.FadeOutTransition = transition;
            }
            else
            {
                AddTransition(transition);
            }
        }

        /// <summary>
        /// Selects this item alone and moves the time cursor to its start.
        /// </summary>
        public override void SelectAndSeekToItem()
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (!IsSelected)
            {
                easyMode.ClearAllSelectors();
                IsSelected = true;
                easyMode.AddSelector(this);
            }
            SeekToItem();
        }

        public override void SeekToItem()
        {
            EditingViewSolution.EditViewModel.CurrentEasyModel.SeekToPosition(StartTime);
        }

        public override void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Model_PropertyChanged(sender, e);
            SourceItem source = DataModel as SourceItem;
            if (e.PropertyName == "FadeOutTransition" && _fadeOutTransition != null && source != null)
            {
                _fadeOutTransition.DataModel = source.FadeOutTransition;
            }
        }

        public void AudioPreTrim()
        {
            if (IAudioPreTrimCommand.CanExecute(null))
            {
                IAudioPreTrimCommand.Execute(null);
            }
        }

        public bool CanRemoveAllBeatMarkers()
        {
            AudioItem audio = DataModel as AudioItem;
            return audio != null && audio.BeatMarkerManager.CanRemoveAll();
        }

        /// <summary>
        /// The horizontal place of a beat marker inside the item's view: its share of the item's
        /// duration of the view's width.
        /// </summary>
        public double GetBeatMarkerUIPosition(long position)
        {
            if (_view == null || Duration == 0)
            {
                return 0;
            }
            return (_view.ActualWidth * position) / Duration;
        }

        /// <summary>
        /// Keeps the view (the beat markers' places and the drag-over border are measured on it),
        /// shows the fades the item shares with its neighbours, and selects the item on a click
        /// (Ctrl adds it to or takes it from the selection).
        /// </summary>
        private void OnMusicLoaded(object sender)
        {
            _view = sender as FrameworkElement;
            if (_view != null)
            {
                _view.PreviewMouseLeftButtonDown += View_PreviewMouseLeftButtonDown;
                _view.PreviewMouseRightButtonDown += View_PreviewMouseRightButtonDown;
            }
            Update();
        }

        private void OnMusicUnLoaded(object sender)
        {
            if (_view != null)
            {
                _view.PreviewMouseLeftButtonDown -= View_PreviewMouseLeftButtonDown;
                _view.PreviewMouseRightButtonDown -= View_PreviewMouseRightButtonDown;
            }
            _view = null;
        }

        private void View_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
                IsSelected = !IsSelected;
                if (IsSelected)
                {
                    easyMode.AddSelector(this);
                }
                else
                {
                    easyMode.RemoveSelector(this);
                }
                SeekToItem();
            }
            else
            {
                SelectAndSeekToItem();
            }
        }

        private void View_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectAndSeekToItem();
        }

        protected override void Dispose(bool disposing)
        {
            if (_fadeOutTransition != null)
            {
                _fadeOutTransition.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
