using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Base of the easy-mode items (video, audio, text, transition): wraps one visual item of the
    /// easy movie, or none for an empty slot, and follows its changes.
    /// </summary>
    public class EasyModeVisualItemViewModel : TreeViewItemViewModel
    {
        protected VisualItem _model;

        public EasyModeVisualItemViewModel(VisualItem item, TreeViewItemViewModel parent)
            : base(parent)
        {
            _model = item;
            if (_model != null)
            {
                _model.PropertyChanged += Model_PropertyChanged;
            }
        }

        public virtual VisualItem DataModel
        {
            get { return _model; }
            set
            {
                if (_model == value)
                {
                    return;
                }
                if (_model != null)
                {
                    _model.PropertyChanged -= Model_PropertyChanged;
                }
                _model = value;
                if (_model != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                }
                OnPropertyChanged("DataModel");
                OnPropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// The easy-mode track the item is on.
        /// </summary>
        public EasyModeTrackViewModel ParentTrack
        {
            get { return FindParent<EasyModeTrackViewModel>(); }
        }

        /// <summary>
        /// The item before this one on its track.
        /// </summary>
        public EasyModeVisualItemViewModel PreviousItem
        {
            get { return Sibling(-1); }
        }

        /// <summary>
        /// The item after this one on its track.
        /// </summary>
        public EasyModeVisualItemViewModel NextItem
        {
            get { return Sibling(1); }
        }

        private EasyModeVisualItemViewModel Sibling(int step)
        {
            EasyModeTrackViewModel track = ParentTrack;
            if (track == null)
            {
                return null;
            }
            TreeViewItemViewModel self = this;
            while (self != null && self.Parent != track)
            {
                self = self.Parent;
            }
            int index = track.Children.IndexOf(self) + step;
            return index >= 0 && index < track.Children.Count ? track.Children[index] as EasyModeVisualItemViewModel : null;
        }

        public AssetType AssetType
        {
            get { return _model == null ? AssetType.None : _model.AssetType; }
        }

        /// <summary>
        /// True for an item a movie theme put in.
        /// </summary>
        public bool IsMovieTheme
        {
            get { return _model != null && (_model.GroupType == ItemGroupType.MovieTheme || _model.GroupType == ItemGroupType.Theme); }
        }

        public bool IsPiP
        {
            get { return _model != null && (_model.GroupType == ItemGroupType.PiP || _model.GroupType == ItemGroupType.Pip || _model.GroupType == ItemGroupType.PictureInPicture); }
        }

        /// <summary>
        /// True when the clip plays faster or slower than its source.
        /// </summary>
        public bool HasSpeedEffect()
        {
            SourceItem source = _model as SourceItem;
            return source != null && source.IsZoomed;
        }

        public History History
        {
            get { return EditingViewSolution.Current == null ? null : EditingViewSolution.Current.History; }
        }

        public ICommand DeleteItemCommand
        {
            get { return new DelegateCommand<object>(p => RemoveItSelf(TrackOperateMode.Default)); }
        }

        /// <summary>
        /// Removes the effects the user added to the item, as one undo step.
        /// </summary>
        public ICommand DeleteAllEffectCommand
        {
            get
            {
                return new DelegateCommand<object>(p =>
                {
                    SourceItem source = _model as SourceItem;
                    if (source == null)
                    {
                        return;
                    }
                    History.Start("UndoUnit_DeleteAllEffect", EditingViewSolution.OnTimelineChanged);
                    foreach (EffectItem effect in source.ReadOnlyCustomEffects.ToList())
                    {
                        source.RemoveCustomEffect(effect);
                    }
                    History.Commit();
                }, p => _model is SourceItem && (_model as SourceItem).ReadOnlyCustomEffects.Count > 0);
            }
        }

        /// <summary>
        /// The colour label chosen from the menu (a brush) goes on the item.
        /// </summary>
        public ICommand LabelCommand
        {
            get { return new DelegateCommand<object>(p => ChangeLabel(p as Brush)); }
        }

        public ICommand BeatDetectReadjusCommand
        {
            get { return EasyModeCommands.BeatDetectReadjustCommand; }
        }

        /// <summary>
        /// False for an empty slot.
        /// </summary>
        public bool IsValid
        {
            get { return _model != null; }
        }

        public virtual long StartTime
        {
            get { return _model == null ? 0 : _model.StartTime; }
            set
            {
                if (_model != null)
                {
                    _model.StartTime = value;
                }
            }
        }

        public virtual long Duration
        {
            get { return _model == null ? 0 : _model.Duration; }
            set
            {
                if (_model != null)
                {
                    _model.Duration = value;
                }
            }
        }

        /// <summary>
        /// The selection is the model's; an empty slot is never selected.
        /// </summary>
        public virtual bool IsSelected
        {
            get { return _model != null && _model.IsSelected; }
            set
            {
                if (_model != null && _model.IsSelected != value)
                {
                    _model.IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private Brush _label2;

        /// <summary>
        /// The colour label shown on the item.
        /// </summary>
        public virtual Brush Label2
        {
            get { return _label2; }
            set
            {
                _label2 = value;
                OnPropertyChanged("Label2");
            }
        }

        public virtual void ChangeLabel(Brush brush)
        {
            Label2 = brush;
        }

        /// <summary>
        /// Black-bar removal applies to video content only.
        /// </summary>
        public virtual bool IsRidBlackEdgeEnable
        {
            get { return false; }
        }

        public virtual bool IsUndoRidBlackEdgeEnable
        {
            get { return false; }
        }

        /// <summary>
        /// Selects this item alone and moves the time cursor to it.
        /// </summary>
        public virtual void SelectAndSeekToItem()
        {
            EasyModeViewModel easyMode = EditingViewSolution.EditViewModel.CurrentEasyModel;
            if (!IsSelected)
            {
                easyMode.ClearAllSelectors();
                IsSelected = true;
            }
            SeekToItem();
        }

        public virtual void SeekToItem()
        {
            EditingViewSolution.EditViewModel.CurrentEasyModel.SeekToPosition(StartTime);
        }

        /// <summary>
        /// Takes the item's model off its track as one undo step.
        /// </summary>
        public virtual void RemoveItSelf(TrackOperateMode mode)
        {
            Track track = _model == null ? null : _model.Parent as Track;
            if (track == null)
            {
                return;
            }
            EditingViewSolution.Current.History.Start("UndoUnit_Remove", EditingViewSolution.OnTimelineChanged);
            track.Remove(_model, mode);
            EditingViewSolution.Current.History.Commit();
        }

        /// <summary>
        /// Takes the item off its track with the default operation.
        /// </summary>
        public void RemoveItSelf()
        {
            RemoveItSelf(TrackOperateMode.Default);
        }

        /// <summary>
        /// Adds a dropped effect to the clip; false when the clip is not a source item or already
        /// carries it.
        /// </summary>
        protected bool AddCustomEffect(EffectItem effect)
        {
            SourceItem source = _model as SourceItem;
            return source != null && effect != null && source.AddCustomEffect(effect);
        }

        /// <summary>
        /// Puts the dropped effect in place of the clip's effect of the same kind.
        /// </summary>
        protected bool ReplaceCustomEffect(ref EffectItem effect)
        {
            SourceItem source = _model as SourceItem;
            return source != null && effect != null && source.ReplaceEffect(effect);
        }

        /// <summary>
        /// Picks the audio stream (the int parameter) of the clip, as one undo step; the licence
        /// limitation for audio clip editing is checked first.
        /// </summary>
        public ICommand SelectAudioStreamCommand
        {
            get
            {
                if (_selectAudioStreamCommand == null)
                {
                    _selectAudioStreamCommand = new DelegateCommand<object>(param =>
                    {
                        if (LicenseHelper.GetLimitationValue(Ellemex.License.LicenseLimitationId.AdvancedEditingAudioClip, false, true) <= 0)
                        {
                            return;
                        }
                        AudioItem audio = _model as AudioItem;
                        if (param is int && audio != null)
                        {
                            History.Start("Update the audio stream", EditingViewSolution.OnTimelineChanged);
                            audio.ChangeAudioStreamIndex((int)param);
                            History.Commit();
                        }
                    });
                }
                return _selectAudioStreamCommand;
            }
        }

        private DelegateCommand<object> _selectAudioStreamCommand;

        /// <summary>
        /// The clip's own effects changed: the effect mark and the delete-all-effects command follow.
        /// </summary>
        protected void EasyModeItemViewModel_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("DeleteAllEffectCommand");
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The label menu opened: its check mark follows the item's current label.
        /// </summary>
        public void UpdateSelectedLabel()
        {
            OnPropertyChanged("Label2");
        }

        public virtual void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        protected override void Dispose(bool disposing)
        {
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
