// Stand-in for the editing engine's SourceItem: a media clip on a track with its fades, its linked clip and the effects applied to it; putting on, taking off or moving an effect or fade is recorded in the open undo step.

using System;
using System.Collections.ObjectModel;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.MovieOption.Interface;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    public class SourceItem : VisualItem, IStretchableItem
    {
        private readonly ObservableCollection<EffectItem> _baseEffects = new ObservableCollection<EffectItem>();
        private readonly ObservableCollection<EffectItem> _customEffects = new ObservableCollection<EffectItem>();
        private SourceItem _linkedItem;

        /// <summary>
        /// A clip the frame shows (any but audio) comes with the motion effects the preview moves
        /// it by, at rest: scale 100 %, anchor and position in the middle of the frame (0..1 of it),
        /// no rotation (degrees); an audio clip with its volume at 1 (of 0..2).
        /// </summary>
        public SourceItem()
        {
            if (!(this is AudioItem))
            {
                AddBaseEffect(CreateBaseEffect(EffectType.Scale, new FXPropertyScale { Type = FXPropertyType.Scale, Horizontal = 100, Vertical = 100, DefaultHorizontal = 100, DefaultVertical = 100, MaxHorizontal = 1000, MaxVertical = 1000 }));
                AddBaseEffect(CreateBaseEffect(EffectType.Anchor, new FXPropertyPosition { Type = FXPropertyType.Position, ValueX = 0.5, ValueY = 0.5, DefaultValueX = 0.5, DefaultValueY = 0.5 }));
                AddBaseEffect(CreateBaseEffect(EffectType.Position, new FXPropertyPosition { Type = FXPropertyType.Position, ValueX = 0.5, ValueY = 0.5, DefaultValueX = 0.5, DefaultValueY = 0.5 }));
                AddBaseEffect(CreateBaseEffect(EffectType.Rotation, new FXPropertyDouble { Type = FXPropertyType.Double, Min = -360, Max = 360 }));
            }
            else
            {
                AddBaseEffect(CreateBaseEffect(EffectType.Volume, new FXPropertyDouble { Type = FXPropertyType.Double, Value = 1, DefaultValue = 1, Min = 0, Max = 2 }));
            }
        }

        private static EffectItem CreateBaseEffect(EffectType type, FXProperty property)
        {
            EffectItem effect = new EffectItem { EffectType = type, IsBasicEffect = true, Name = type.ToString() };
            property.Name = property.InternalName = type.ToString();
            effect.EffectProperty.Properties.Add(property);
            return effect;
        }

        /// <summary>
        /// The effects the user added to the clip.
        /// </summary>
        public System.Collections.Generic.IList<EffectItem> CustomEffects
        {
            get { return _customEffects; }
        }

        private TransitionItem _fadeInTransition;
        private TransitionItem _fadeOutTransition;

        /// <summary>
        /// The transition at the clip's start; putting one on or taking it off is recorded in the open
        /// undo step.
        /// </summary>
        public TransitionItem FadeInTransition
        {
            get { return _fadeInTransition; }
            set
            {
                TransitionItem old = _fadeInTransition;
                _fadeInTransition = value;
                if (old != value)
                {
                    History.Record(new DelegateUndoUnit(() => FadeInTransition = old, () => FadeInTransition = value));
                    NotifyPropertyChanged("FadeInTransition");
                }
            }
        }

        /// <summary>
        /// True while the clip's thumbnails show its pillar-box filler.
        /// </summary>
        public bool ShowPillarBoxThumbnail { get; set; }

        public void RemoveAllCustomEffects()
        {
            foreach (EffectItem effect in new System.Collections.Generic.List<EffectItem>(_customEffects))
            {
                RemoveCustomEffect(effect);
            }
        }

        /// <summary>
        /// Scales the clip into the movie frame the way the settings say (the default scale).
        /// </summary>
        public void SetDefaultScaleEffectValueBySetting(IMovieSetting setting)
        {
            PrepareForBlackBarRemoval(setting);
        }

        public void SetEasyModeDefaultScaleEffectValueBySetting(IMovieSetting setting)
        {
            PrepareForBlackBarRemoval(setting);
        }

        public TransitionItem FadeOutTransition
        {
            get { return _fadeOutTransition; }
            set
            {
                TransitionItem old = _fadeOutTransition;
                _fadeOutTransition = value;
                if (old != value)
                {
                    History.Record(new DelegateUndoUnit(() => FadeOutTransition = old, () => FadeOutTransition = value));
                    NotifyPropertyChanged("FadeOutTransition");
                }
            }
        }

        public LabelType Label { get; set; }

        /// <summary>
        /// The clip this one moves and trims with (a video's own audio), or null.
        /// </summary>
        public SourceItem LinkedItem
        {
            get { return _linkedItem; }
            set { _linkedItem = value; }
        }

        public void RemoveLinkedItem()
        {
            if (_linkedItem != null && _linkedItem._linkedItem == this)
            {
                _linkedItem._linkedItem = null;
            }
            _linkedItem = null;
        }

        /// <summary>
        /// The copy gets copies of the effects and the same fades, label and zoom.
        /// </summary>
        public override VisualItem Clone()
        {
            SourceItem copy = (SourceItem)base.Clone();
            copy.FadeInTransition = FadeInTransition;
            copy.FadeOutTransition = FadeOutTransition;
            copy.Label = Label;
            copy.ZoomRatio = ZoomRatio;
            // The copy's own new base effects give way to copies of these.
            copy._baseEffects.Clear();
            foreach (EffectItem effect in _baseEffects)
            {
                copy.AddBaseEffect((EffectItem)effect.Clone());
            }
            foreach (EffectItem effect in _customEffects)
            {
                copy.AddCustomEffect((EffectItem)effect.Clone());
            }
            return copy;
        }

        #region Effects

        private ReadOnlyObservableList<EffectItem> _roReadOnlyBaseEffects;

        public ReadOnlyObservableList<EffectItem> ReadOnlyBaseEffects
        {
            get { return _roReadOnlyBaseEffects ?? (_roReadOnlyBaseEffects = new ReadOnlyObservableList<EffectItem>(_baseEffects)); }
        }

        private ReadOnlyObservableList<EffectItem> _roReadOnlyCustomEffects;

        public ReadOnlyObservableList<EffectItem> ReadOnlyCustomEffects
        {
            get { return _roReadOnlyCustomEffects ?? (_roReadOnlyCustomEffects = new ReadOnlyObservableList<EffectItem>(_customEffects)); }
        }

        public void AddBaseEffect(EffectItem effect)
        {
            effect.Parent = this;
            _baseEffects.Add(effect);
        }

        /// <summary>
        /// Adds an effect once; false when it is on the clip already.
        /// </summary>
        public bool AddCustomEffect(EffectItem effect)
        {
            if (effect == null || _customEffects.Contains(effect))
            {
                return false;
            }
            effect.Parent = this;
            _customEffects.Add(effect);
            History.Record(new DelegateUndoUnit(() => RemoveCustomEffect(effect), () => AddCustomEffect(effect)));
            return true;
        }

        public bool RemoveCustomEffect(EffectItem effect)
        {
            int index = effect != null ? _customEffects.IndexOf(effect) : -1;
            if (index >= 0)
            {
                _customEffects.RemoveAt(index);
                effect.Parent = null;
                History.Record(new DelegateUndoUnit(() => { effect.Parent = this; _customEffects.Insert(index, effect); }, () => RemoveCustomEffect(effect)));
                return true;
            }
            return false;
        }

        public bool RemoveCustomEffect(Guid effectGuid)
        {
            return RemoveCustomEffect(GetCustomEffect(effectGuid));
        }

        public void MoveCustomEffect(int oldIndex, int newIndex)
        {
            if (oldIndex >= 0 && oldIndex < _customEffects.Count && newIndex >= 0 && newIndex < _customEffects.Count)
            {
                _customEffects.Move(oldIndex, newIndex);
                History.Record(new DelegateUndoUnit(() => MoveCustomEffect(newIndex, oldIndex), () => MoveCustomEffect(oldIndex, newIndex)));
            }
        }

        public EffectItem GetCustomEffect(Guid effectGuid)
        {
            foreach (EffectItem effect in _customEffects)
            {
                if (effect.NeeGuid == effectGuid)
                {
                    return effect;
                }
            }
            return null;
        }

        public EffectItem GetCustomEffect(AssetId assetId)
        {
            foreach (EffectItem effect in _customEffects)
            {
                if (effect.AssetID != null && effect.AssetID == assetId)
                {
                    return effect;
                }
            }
            return null;
        }

        /// <summary>
        /// Puts the effect in place of the one of the same kind on the clip, or adds it.
        /// </summary>
        public bool ReplaceEffect(EffectItem effect)
        {
            EffectItem old = effect != null ? GetCustomEffect(effect.NeeGuid) : null;
            if (old != null)
            {
                int index = _customEffects.IndexOf(old);
                old.Parent = null;
                effect.Parent = this;
                _customEffects[index] = effect;
                History.Record(new DelegateUndoUnit(() => { effect.Parent = null; old.Parent = this; _customEffects[index] = old; },
                    () => { old.Parent = null; effect.Parent = this; _customEffects[index] = effect; }));
                return true;
            }
            return AddCustomEffect(effect);
        }

        public bool IsEffectItemVisiable(Guid effectGuid)
        {
            return GetCustomEffect(effectGuid) != null;
        }

        public bool IsExistPillarBoxEffect
        {
            get { return GetCustomEffect(SelleVan.AssetsManager.EffectGuids.PillarBoxFiller) != null; }
        }

        public bool IsExistVisiablePillarBoxEffect
        {
            get { return IsExistPillarBoxEffect; }
        }

        public bool IsBlackBarFillerVisible
        {
            get { return IsExistPillarBoxEffect; }
        }

        public void PrepareForBlackBarRemoval(IMovieSetting setting)
        {
            RemoveCustomEffect(SelleVan.AssetsManager.EffectGuids.PillarBoxFiller);
        }

        #endregion

        #region Scale

        /// <summary>
        /// Scale that makes the clip fill the movie frame: 1 when the clip has the movie's shape,
        /// else the ratio of the two shapes (the larger one over the smaller one).
        /// </summary>
        public double RemoveBlackBarFillerForScaleAndFit(IMovieSetting setting)
        {
            double clip = ClipAspect();
            double movie = MovieAspect(setting);
            if (clip <= 0 || movie <= 0)
            {
                return 0;
            }
            return clip > movie ? clip / movie : movie / clip;
        }

        public double GetScalePresetValue(DefaultScaleType type, IMovieSetting setting)
        {
            if (type == DefaultScaleType.Fit)
            {
                return 1.0;
            }
            return RemoveBlackBarFillerForScaleAndFit(setting);
        }

        public DefaultScaleType ResolveDefaultScale(IMovieSetting setting)
        {
            double clip = ClipAspect();
            double movie = MovieAspect(setting);
            return clip <= 0 || movie <= 0 || Math.Abs(clip - movie) < 0.01 ? DefaultScaleType.Fit : DefaultScaleType.ScaleAndFit;
        }

        private double ClipAspect()
        {
            IMediaAsset media = AssetID != null ? AssetID.MediaAsset : null;
            if (media == null || media.Resolution.Height == 0)
            {
                return 0;
            }
            return (double)media.Resolution.Width / media.Resolution.Height;
        }

        private static double MovieAspect(IMovieSetting setting)
        {
            if (setting == null || setting.Resolution.Height == 0)
            {
                return 0;
            }
            return (double)setting.Resolution.Width / setting.Resolution.Height;
        }

        #endregion

        /// <summary>
        /// Lengthens or shortens the clip by delta frames; with MoveNeighboringItems the clips after
        /// it on its track move by the same amount.
        /// </summary>
        public void StretchDuration(long delta, StretchType type)
        {
            long oldEnd = EndTime;
            Duration = Math.Max(1, Duration + delta);
            Track track = Parent as Track;
            if (track != null && type == StretchType.MoveNeighboringItems)
            {
                foreach (VisualItem item in track.Items)
                {
                    if (item != this && item.StartTime >= oldEnd)
                    {
                        item.StartTime += EndTime - oldEnd;
                    }
                }
            }
        }
    }
}
