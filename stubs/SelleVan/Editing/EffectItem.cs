// Stand-in for the editing engine's EffectItem: an effect applied to a timeline item, with its properties and key frames; switching its key frames or its visibility is recorded in the open undo step.

using System;
using System.Collections.Generic;
using System.Linq;

using SelleVan.Assets.Interface;

namespace SelleVan.Editing
{
    public class EffectItem : VisualItem
    {
        private readonly PropertySet _effectProperty = new PropertySet();
        private readonly KeyFrameSet _keyFrameSet = new KeyFrameSet();

        public EffectItem()
        {
            // The end sticky key frame follows the effect's length.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Duration")
                {
                    _keyFrameSet.EndPosition = Duration;
                }
            };
        }

        /// <summary>
        /// The effect neeGuid of the asset at startTime, duration frames long.
        /// </summary>
        public EffectItem(AssetId assetId, Guid neeGuid, long startTime, long duration, double frameRate)
            : this()
        {
            AssetID = assetId;
            AssetType = assetId == null ? AssetType.Filter : assetId.Type;
            NeeGuid = neeGuid;
            StartTime = startTime;
            Duration = duration;
        }
        private readonly Dictionary<string, long[]> _savedKeyFrames = new Dictionary<string, long[]>();
        private bool _isVisible = true;
        private bool _isKeyFrameEnable;

        /// <summary>
        /// Which effect this is (the EffectGuids of the effect library).
        /// </summary>
        public Guid NeeGuid { get; set; }

        public Guid Guid
        {
            get { return NeeGuid; }
        }

        public EffectType EffectType { get; set; }

        public PropertySet EffectProperty
        {
            get { return _effectProperty; }
        }

        public KeyFrameSet KeyFrameSet
        {
            get { return _keyFrameSet; }
        }

        public bool IsBasicEffect { get; set; }

        public bool IsCustom { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsApplyToAll { get; set; }

        public bool IsPropertyExpanded { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    bool old = _isVisible;
                    _isVisible = value;
                    SelleVan.Utilities.UndoRedo.History.Record(new SelleVan.Utilities.UndoRedo.DelegateUndoUnit(() => IsVisible = old, () => IsVisible = value));
                    NotifyPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// The copy has copies of the properties and key frames.
        /// </summary>
        public override VisualItem Clone()
        {
            EffectItem copy = (EffectItem)base.Clone();
            copy.NeeGuid = NeeGuid;
            copy.EffectType = EffectType;
            copy.IsBasicEffect = IsBasicEffect;
            copy.IsCustom = IsCustom;
            copy.IsReadOnly = IsReadOnly;
            copy.IsApplyToAll = IsApplyToAll;
            copy.IsVisible = IsVisible;
            copy.IsKeyFrameSupport = IsKeyFrameSupport;
            copy._isKeyFrameEnable = _isKeyFrameEnable;
            copy.InterpolateMethod = InterpolateMethod;
            copy.SupportedInterpolateMethods = SupportedInterpolateMethods;
            foreach (FXProperty property in _effectProperty.Properties)
            {
                copy._effectProperty.Properties.Add(property.Clone());
            }
            copy._keyFrameSet.BeginStickyKeyFrame.Value = _keyFrameSet.BeginStickyKeyFrame.Value;
            copy._keyFrameSet.EndStickyKeyFrame.Value = _keyFrameSet.EndStickyKeyFrame.Value;
            foreach (KeyFrame keyFrame in _keyFrameSet.KeyFrames)
            {
                if (!keyFrame.IsSticky)
                {
                    copy._keyFrameSet.Add(keyFrame.Clone());
                }
            }
            return copy;
        }

        #region Key frames

        public bool IsKeyFrameSupport { get; set; }

        /// <summary>
        /// Key frames are used only when the effect supports them and they are switched on.
        /// </summary>
        public bool IsKeyFrameEnable
        {
            get { return IsKeyFrameSupport && _isKeyFrameEnable; }
            set
            {
                bool old = _isKeyFrameEnable;
                _isKeyFrameEnable = value;
                if (old != value)
                {
                    SelleVan.Utilities.UndoRedo.History.Record(new SelleVan.Utilities.UndoRedo.DelegateUndoUnit(() => IsKeyFrameEnable = old, () => IsKeyFrameEnable = value));
                }
                NotifyPropertyChanged("IsKeyFrameEnable");
            }
        }

        /// <summary>
        /// No effect of this build limits the number of its key frames.
        /// </summary>
        public bool IsKeyFrameLimited
        {
            get { return false; }
        }

        public InterpolateMethod InterpolateMethod { get; set; }

        public InterpolateMethod SupportedInterpolateMethods { get; set; }

        /// <summary>
        /// Play head position inside the effect (frames), as last told by OnCurrentTimeChanged.
        /// </summary>
        public long CurrentPosition { get; private set; }

        public bool IsKeyFramePoint
        {
            get { return _keyFrameSet.Find(CurrentPosition) != null; }
        }

        /// <summary>
        /// Follows the timeline's play head.
        /// </summary>
        public void OnCurrentTimeChanged()
        {
            Track track = Parent as Track;
            Timeline timeline = track != null ? track.Parent as Timeline : null;
            if (timeline == null)
            {
                VisualItem owner = Parent as VisualItem;
                Track ownerTrack = owner != null ? owner.Parent as Track : null;
                timeline = ownerTrack != null ? ownerTrack.Parent as Timeline : null;
            }
            if (timeline != null)
            {
                CurrentPosition = timeline.CurrentTime - StartTime;
            }
            NotifyPropertyChanged("IsKeyFramePoint");
        }

        /// <summary>
        /// Adds a key frame at position (frames from the effect's start) inside the effect; outside
        /// it nothing is added and null is returned.
        /// </summary>
        public KeyFrame CreateKeyFrame(long position)
        {
            if (position < 0 || position > Duration)
            {
                return null;
            }
            if (position == _keyFrameSet.StartPosition)
            {
                return _keyFrameSet.BeginStickyKeyFrame;
            }
            if (position == _keyFrameSet.EndPosition)
            {
                return _keyFrameSet.EndStickyKeyFrame;
            }
            return _keyFrameSet.Add(new KeyFrame(position));
        }

        /// <summary>
        /// Removes the key frame at the position, if there is one.
        /// </summary>
        public void RemoveKeyFrame(long position)
        {
            KeyFrame keyFrame = KeyFrameSet.Find(position);
            if (keyFrame != null)
            {
                RemoveKeyFrame(keyFrame);
            }
        }

        public void RemoveKeyFrame(KeyFrame keyFrame)
        {
            _keyFrameSet.Remove(keyFrame);
        }

        public bool CanPasteKeyframes(IDictionary<EffectItem, IList<KeyFrame>> copyKeyframes)
        {
            if (copyKeyframes == null || !IsKeyFrameSupport)
            {
                return false;
            }
            foreach (EffectItem source in copyKeyframes.Keys)
            {
                if (source.NeeGuid == NeeGuid)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the key frames of the same effect at the same positions; positions past the
        /// effect's end are left out.
        /// </summary>
        public void PasteKeyframes(IDictionary<EffectItem, IList<KeyFrame>> copyKeyframes)
        {
            if (!CanPasteKeyframes(copyKeyframes))
            {
                return;
            }
            foreach (KeyValuePair<EffectItem, IList<KeyFrame>> pair in copyKeyframes)
            {
                if (pair.Key.NeeGuid != NeeGuid)
                {
                    continue;
                }
                foreach (KeyFrame keyFrame in pair.Value)
                {
                    if (keyFrame.Position <= Duration)
                    {
                        KeyFrame pasted = keyFrame.IsSticky
                            ? (keyFrame.Position == 0 ? _keyFrameSet.BeginStickyKeyFrame : _keyFrameSet.EndStickyKeyFrame)
                            : _keyFrameSet.Add(keyFrame.Clone());
                        if (pasted != null)
                        {
                            pasted.Value = keyFrame.Value;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Keeps the key frame positions under a name, to be read back with LoadMyProperties.
        /// </summary>
        public void SaveMyProperties(string name)
        {
            long[] positions = new long[_keyFrameSet.KeyFrames.Count];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = _keyFrameSet.KeyFrames[i].Position;
            }
            _savedKeyFrames[name ?? string.Empty] = positions;
            LastSavedName = name;
        }

        public void LoadMyProperties()
        {
            long[] positions;
            if (LastSavedName != null && _savedKeyFrames.TryGetValue(LastSavedName, out positions))
            {
                foreach (KeyFrame keyFrame in _keyFrameSet.KeyFrames.Where(k => !k.IsSticky).ToList())
                {
                    _keyFrameSet.Remove(keyFrame);
                }
                foreach (long position in positions)
                {
                    _keyFrameSet.Add(new KeyFrame(position));
                }
            }
        }

        public string LastSavedName { get; private set; }
    }
}
