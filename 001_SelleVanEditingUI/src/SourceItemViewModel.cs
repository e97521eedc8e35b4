using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Base of the timeline items that show a source (video, audio, picture, text, composite): a
    /// visual item with its fade transitions, its base and custom effects, and its link to the item
    /// of the other kind (a video and its audio).
    /// </summary>
    public class SourceItemViewModel : VisualItemViewModel
    {
        public static string UnlinkCommandContent
        {
            get { return Strings.GetString("EditingUI.MenuUnlink"); }
        }

        private readonly ObservableCollection<EffectItemViewModel> _baseEffects = new ObservableCollection<EffectItemViewModel>();
        private readonly ObservableCollection<EffectItemViewModel> _customEffects = new ObservableCollection<EffectItemViewModel>();
        private readonly ReadOnlyObservableCollection<EffectItemViewModel> _readOnlyBaseEffects;
        private readonly ReadOnlyObservableCollection<EffectItemViewModel> _readOnlyCustomEffects;
        private TransitionItemViewModel _fadeInTransition;
        private TransitionItemViewModel _fadeOutTransition;
        private SourceItemViewModel _linkedItem;
        private bool _isClipEffect;

        public SourceItemViewModel(VisualItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
            _readOnlyBaseEffects = new ReadOnlyObservableCollection<EffectItemViewModel>(_baseEffects);
            _readOnlyCustomEffects = new ReadOnlyObservableCollection<EffectItemViewModel>(_customEffects);
            SourceItem source = item as SourceItem;
            if (source == null)
            {
                return;
            }
            foreach (EffectItem effect in source.ReadOnlyBaseEffects)
            {
                _baseEffects.Add(new EffectItemViewModel(effect, this));
            }
            foreach (EffectItem effect in source.ReadOnlyCustomEffects)
            {
                _customEffects.Add(new EffectItemViewModel(effect, this));
            }
            ((INotifyCollectionChanged)source.ReadOnlyCustomEffects).CollectionChanged += CustomEffects_CollectionChanged;
            _fadeInTransition = new TransitionItemViewModel(source.FadeInTransition, this);
            _fadeOutTransition = new TransitionItemViewModel(source.FadeOutTransition, this);
        }

        private SourceItem Source
        {
            get { return _model as SourceItem; }
        }

        /// <summary>
        /// Bound to the item view's double click.
        /// </summary>
        public ICommand IMouseDoubleClickCommand
        {
            get { return new DelegateCommand<object>(OnMouseDoubleClicked); }
        }

        /// <summary>
        /// True when the item shows moving pictures.
        /// </summary>
        internal virtual bool IsVideoContent
        {
            get { return TimelineHelper.IsVideoContent(DataModel); }
        }

        #region Menu

        protected MenuItemSource _linkedMenuItem;
        protected MenuItemSource _showKeyframeMenuItem;
        protected MenuItemSource _showWaveFormMenu;

        /// <summary>
        /// Unlinks the item from its linked item (video and audio then move apart), as one undo step.
        /// </summary>
        public ICommand ILinkItemCommand
        {
            get { return new DelegateCommand<object>(p => UnlinkItems(), p => CanUnlinkItems()); }
        }

        /// <summary>
        /// The colour label chosen from the menu (a brush) goes on the item.
        /// </summary>
        public ICommand IChangeLabelCommand
        {
            get
            {
                return new DelegateCommand<object>(p =>
                {
                    if (Source != null)
                    {
                        Source.Label = AssetPaletteHelper.ConvertBrushToLabel(p as System.Windows.Media.Brush);
                    }
                });
            }
        }

        /// <summary>
        /// Shows or hides the item's effect track.
        /// </summary>
        public ICommand IShowKeyframeCommand
        {
            get { return new DelegateCommand<object>(p => IsClipEffect = !IsClipEffect); }
        }

        #endregion

        #region Link

        /// <summary>
        /// The item of the other kind linked to this one (a video's audio, an audio's video).
        /// </summary>
        public SourceItemViewModel LinkedItem
        {
            get { return _linkedItem; }
            set
            {
                if (_linkedItem != value)
                {
                    _linkedItem = value;
                    OnPropertyChanged("LinkedItem");
                    OnPropertyChanged("IsLinked");
                }
            }
        }

        public bool IsLinked
        {
            get { return Source != null && Source.LinkedItem != null; }
        }

        public bool CanUnlinkItems()
        {
            return IsLinked;
        }

        /// <summary>
        /// An item grouped with its pillar-box filler (black bars removed) stays linked.
        /// </summary>
        public bool IsGroupForRidBlackEdge
        {
            get { return IsExistVisiablePillarBoxEffect; }
        }

        public bool IsBlackBarFillerVisible
        {
            get { return Source != null && Source.IsBlackBarFillerVisible; }
        }

        public void UnlinkItems()
        {
            if (!IsLinked)
            {
                return;
            }
            SourceItem other = Source.LinkedItem;
            EditingViewSolution.Current.History.Start("UndoUnit_Unlink", EditingViewSolution.OnTimelineChanged);
            Source.LinkedItem = null;
            other.LinkedItem = null;
            EditingViewSolution.Current.History.Commit();
            if (_linkedItem != null)
            {
                _linkedItem.LinkedItem = null;
            }
            LinkedItem = null;
        }

        /// <summary>
        /// Links this item and the other in both directions, models and view models.
        /// </summary>
        public void LinkedSourceItem(SourceItemViewModel other)
        {
            LinkedItem = other;
            if (other != null)
            {
                other.LinkedItem = this;
                if (Source != null && other.Source != null)
                {
                    Source.LinkedItem = other.Source;
                    other.Source.LinkedItem = Source;
                }
            }
        }

        #endregion

        #region Transitions

        public TransitionItemViewModel FadeInTransition
        {
            get { return _fadeInTransition; }
        }

        public TransitionItemViewModel FadeOutTransition
        {
            get { return _fadeOutTransition; }
        }

        /// <summary>
        /// The highlight shown where the fade-in transition is dropped.
        /// </summary>
        public TransitionHoverAdorner FadeInAdorner { get; set; }

        /// <summary>
        /// Takes the fade transition off the item, as one undo step.
        /// </summary>
        public void RemoveTransition(TransitionItemViewModel transition)
        {
            if (transition == null || transition.DataModel == null || Source == null)
            {
                return;
            }
            EditingViewSolution.Current.History.Start("UndoUnit_RemoveTransition", EditingViewSolution.OnTimelineChanged);
            if (transition == _fadeInTransition)
            {
                Source.FadeInTransition = null;
            }
            else if (transition == _fadeOutTransition)
            {
                Source.FadeOutTransition = null;
            }
            EditingViewSolution.Current.History.Commit();
            transition.DataModel = null;
        }

        /// <summary>
        /// Puts the transition on the item: a fade out at its end, any other kind at its start.
        /// </summary>
        public void AddTransition(TransitionItem transition, TransitionType type)
        {
            if (transition == null || Source == null)
            {
                return;
            }
            EditingViewSolution.Current.History.Start("UndoUnit_AddTransition", EditingViewSolution.OnTimelineChanged);
            if (type == TransitionType.FadeOut || type == TransitionType.AlphaFadeOut)
            {
                Source.FadeOutTransition = transition;
                _fadeOutTransition.DataModel = transition;
            }
            else
            {
                Source.FadeInTransition = transition;
                _fadeInTransition.DataModel = transition;
            }
            EditingViewSolution.Current.History.Commit();
        }

        /// <summary>
        /// The item after this one on its track.
        /// </summary>
        public SourceItemViewModel NextItem
        {
            get
            {
                if (ParentTrack == null)
                {
                    return null;
                }
                int index = ParentTrack.Children.IndexOf(this);
                for (int i = index + 1; i < ParentTrack.Children.Count; i++)
                {
                    SourceItemViewModel item = ParentTrack.Children[i] as SourceItemViewModel;
                    if (item != null)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The item before this one on its track.
        /// </summary>
        public SourceItemViewModel PreviousItem
        {
            get
            {
                if (ParentTrack == null)
                {
                    return null;
                }
                int index = ParentTrack.Children.IndexOf(this);
                for (int i = index - 1; i >= 0; i--)
                {
                    SourceItemViewModel item = ParentTrack.Children[i] as SourceItemViewModel;
                    if (item != null)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        #endregion

        #region Effects

        public ObservableCollection<EffectItemViewModel> ReadOnlyBaseEffects
        {
            get { return _baseEffects; }
        }

        public ObservableCollection<EffectItemViewModel> ReadOnlyCustomEffects
        {
            get { return _customEffects; }
        }

        /// <summary>
        /// The base effects then the custom effects, in the order they apply.
        /// </summary>
        public ObservableCollection<EffectItemViewModel> ReadOnlyAggregateEffects
        {
            get { return new ObservableCollection<EffectItemViewModel>(_baseEffects.Concat(_customEffects)); }
        }

        /// <summary>
        /// The effects shown on the item's effect track: the visible ones.
        /// </summary>
        private IList<EffectItemViewModel> _effectsViewList;

        public IList<EffectItemViewModel> EffectsViewList
        {
            get { return _effectsViewList ?? ReadOnlyAggregateEffects.Where(e => e.IsVisible).ToList(); }
            set
            {
                _effectsViewList = value;
                OnPropertyChanged("EffectsViewList");
            }
        }

        /// <summary>
        /// True while the item's effect track is shown.
        /// </summary>
        public bool IsClipEffect
        {
            get { return _isClipEffect; }
            set
            {
                if (_isClipEffect != value)
                {
                    _isClipEffect = value;
                    OnPropertyChanged("IsClipEffect");
                }
            }
        }

        public bool IsExistPillarBoxEffect
        {
            get { return Source != null && Source.IsExistPillarBoxEffect; }
        }

        public bool IsExistVisiablePillarBoxEffect
        {
            get { return Source != null && Source.IsExistVisiablePillarBoxEffect; }
        }

        /// <summary>
        /// True when the one selected effect is the visible pillar-box filler.
        /// </summary>
        public bool IsSelectVisiablePillarBoxFillerEffect()
        {
            List<EffectItemViewModel> selected = ReadOnlyAggregateEffects.Where(e => e.IsSelected).ToList();
            return selected.Count == 1 && selected[0].IsVisible && IsExistVisiablePillarBoxEffect && !selected[0].IsCustom;
        }

        public void MoveCustomEffect(int oldIndex, int newIndex)
        {
            if (Source != null)
            {
                Source.MoveCustomEffect(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// Shows the effect track with the effect's properties expanded.
        /// </summary>
        public void ExpandEffect(EffectItemViewModel effect)
        {
            IsClipEffect = true;
            if (effect != null)
            {
                effect.IsExpanded = true;
            }
        }

        public void OnEffectTrackShow(EffectItemViewModel effect)
        {
            ExpandEffect(effect);
        }

        /// <summary>
        /// Asks for the property panel to show this item.
        /// </summary>
        public void NotifyShowEffectPanel()
        {
            EditingSolution.GetEvent<PropertyActionEvent>().Publish(new PropertyActionEventArgs(PropertyAction.RefreshProperty, this));
        }

        /// <summary>
        /// Only custom effects can be deleted; the base effects belong to the item.
        /// </summary>
        public bool QuerySelectedEffectCanDelete()
        {
            List<EffectItemViewModel> selected = ReadOnlyAggregateEffects.Where(e => e.IsSelected).ToList();
            return selected.Count > 0 && selected.All(e => e.IsCustom);
        }

        public void TryDeleteSelectedEffect()
        {
            if (!QuerySelectedEffectCanDelete())
            {
                return;
            }
            EditingViewSolution.Current.History.Start("UndoUnit_RemoveEffect", EditingViewSolution.OnTimelineChanged);
            foreach (EffectItemViewModel effect in _customEffects.Where(e => e.IsSelected).ToList())
            {
                RemoveCustomEffectItem((EffectItem)effect.DataModel);
            }
            EditingViewSolution.Current.History.Commit();
        }

        public void RemoveCustomEffectItem(EffectItem effect)
        {
            if (Source != null)
            {
                Source.RemoveCustomEffect(effect);
            }
        }

        public void RemoveAllCustomEffects()
        {
            if (Source == null)
            {
                return;
            }
            foreach (EffectItem effect in Source.ReadOnlyCustomEffects.ToList())
            {
                Source.RemoveCustomEffect(effect);
            }
        }

        internal bool CanPasteKeyFrames(IDictionary<EffectItem, IList<KeyFrame>> copyKeyframes)
        {
            return ReadOnlyAggregateEffects.Any(e => e.CanPasteKeyFrames(copyKeyframes));
        }

        internal void PasteKeyFrams(IDictionary<EffectItem, IList<KeyFrame>> copyKeyframes)
        {
            foreach (EffectItemViewModel effect in ReadOnlyAggregateEffects)
            {
                if (effect.CanPasteKeyFrames(copyKeyframes))
                {
                    effect.PasteKeyFrams(copyKeyframes);
                }
            }
        }

        /// <summary>
        /// The custom effect views follow the model's list.
        /// </summary>
        private void CustomEffects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _customEffects.Clear();
            foreach (EffectItem effect in Source.ReadOnlyCustomEffects)
            {
                _customEffects.Add(new EffectItemViewModel(effect, this));
            }
            OnPropertyChanged("EffectsViewList");
        }

        #endregion

        /// <summary>
        /// Each kind of item opens its own editor on a double click; a plain source item opens none.
        /// </summary>
        protected virtual void OnMouseDoubleClicked(object sender)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Source != null)
            {
                ((INotifyCollectionChanged)Source.ReadOnlyCustomEffects).CollectionChanged -= CustomEffects_CollectionChanged;
            }
            base.Dispose(disposing);
        }
    }
}
