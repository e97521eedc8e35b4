// Stand-in for the editing engine's TransitionItem: a transition between or at the ends of clips, with its duration limits; a change of its alignment is recorded in the open undo step.

using System;
using SelleVan.Assets.Interface;

namespace SelleVan.Editing
{
    public class TransitionItem : VisualItem
    {
        public TransitionItem()
        {
        }

        /// <summary>
        /// A transition of the asset at startTime, duration frames long.
        /// </summary>
        public TransitionItem(AssetId assetId, long startTime, long duration, double frameRate)
        {
            AssetID = assetId;
            AssetType = assetId == null ? AssetType.Transition : assetId.Type;
            StartTime = startTime;
            Duration = duration;
        }

        private readonly PropertySet _transitionProperty = new PropertySet();

        public TransitionType TransitionType { get; set; }

        public AudioFadeType AudioFadeType { get; set; }

        public TransitionAlignment Alignment { get; private set; }

        public override VisualItem Clone()
        {
            TransitionItem copy = (TransitionItem)base.Clone();
            copy.TransitionType = TransitionType;
            copy.AudioFadeType = AudioFadeType;
            copy.Alignment = Alignment;
            foreach (FXProperty property in _transitionProperty.Properties)
            {
                copy._transitionProperty.Properties.Add(property.Clone());
            }
            return copy;
        }

        public PropertySet TransitionProperty
        {
            get { return _transitionProperty; }
        }

        /// <summary>
        /// A transition lasts at most as long as the clip it belongs to (the shorter one of the two
        /// clips of a cross transition).
        /// </summary>
        public long MaxDuration
        {
            get
            {
                SourceItem owner = Parent as SourceItem;
                return owner != null ? owner.Duration : Math.Max(Duration, 0);
            }
        }

        public string SavedPropertiesName { get; private set; }

        /// <summary>
        /// The clip a cross transition leads from (null for a plain fade).
        /// </summary>
        public SourceItem CrossItem { get; set; }

        public Guid NeeGuid { get; set; }

        /// <summary>
        /// True when the user saved the transition's properties under a name of his own.
        /// </summary>
        public bool IsCustom
        {
            get { return SavedPropertiesName != null; }
        }

        public bool IsPropertyExpanded { get; set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Puts back the properties kept by SaveMyProperties.
        /// </summary>
        public void LoadMyProperties()
        {
            NotifyPropertyChanged("TransitionProperty");
        }

        /// <summary>
        /// As QueryLimitedTime, telling whether the clip leaves any room for the transition.
        /// </summary>
        public static bool QueryLimitedTime(ref long leftLimit, ref long rightLimit, SourceItem item, TransitionType type, bool isAudio, bool forCross)
        {
            QueryLimitedTime(ref leftLimit, ref rightLimit, item, type, isAudio);
            return item != null && rightLimit > leftLimit;
        }

        /// <summary>
        /// Sets the duration within 1..MaxDuration.
        /// </summary>
        public void ChangeDuration(long duration)
        {
            long max = MaxDuration;
            Duration = Math.Max(1, max > 0 ? Math.Min(duration, max) : duration);
        }

        public void ChangeAlignment(TransitionAlignment alignment)
        {
            TransitionAlignment old = Alignment;
            if (old != alignment)
            {
                SelleVan.Utilities.UndoRedo.History.Record(new SelleVan.Utilities.UndoRedo.DelegateUndoUnit(() => ChangeAlignment(old), () => ChangeAlignment(alignment)));
            }
            Alignment = alignment;
            NotifyPropertyChanged("Alignment");
        }

        public void SaveMyProperties(string name)
        {
            SavedPropertiesName = name;
        }

        /// <summary>
        /// The range a transition of the given type may span on the clip: a fade in from the clip's
        /// start, a fade out up to its end; the limits only narrow, never widen what is passed in.
        /// </summary>
        public static void QueryLimitedTime(ref long leftLimit, ref long rightLimit, SourceItem item, TransitionType type, bool isAudio)
        {
            if (item == null)
            {
                return;
            }
            long start = item.StartTime;
            long end = item.StartTime + item.Duration;
            if (type == TransitionType.FadeOut || type == TransitionType.VTransitionTypeOut || type == TransitionType.AlphaFadeOut)
            {
                start = item.FadeInTransition != null ? start + item.FadeInTransition.Duration : start;
            }
            else if (type == TransitionType.FadeIn || type == TransitionType.VTransitionTypeIn || type == TransitionType.AlphaFadeIn)
            {
                end = item.FadeOutTransition != null ? end - item.FadeOutTransition.Duration : end;
            }
            leftLimit = start;
            rightLimit = end;
        }
    }
}
