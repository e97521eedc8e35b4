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

        public EasyModeMusicItemViewModel(VisualItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
        }

        /// <summary>
        /// The fade out of the item (the fade into the next item).
        /// </summary>
        public EasyModeTransitionItemViewModel FadeOutTransition
        {
            get
            {
                SourceItem source = DataModel as SourceItem;
                return new EasyModeTransitionItemViewModel(source == null ? null : source.FadeOutTransition, this);
            }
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
    }
}
