// Stand-in for the editing engine's Track: a timeline row that keeps its items in time order, inserts, moves, removes and shifts them.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using SelleVan.Utilities.UndoRedo;

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class Track : SelleVan.Common.DataNode
    {
        private readonly ObservableCollection<VisualItem> _items = new ObservableCollection<VisualItem>();
        private History _undoHistory;

        public Track()
        {
            IsItemsVisible = true;
            IsVisible = true;
            _items.CollectionChanged += RecordItemsChange;
        }

        public TrackType Type { get; set; }

        private string _name;

        /// <summary>
        /// The track header shows the name: a rename tells of the change, and is recorded in the
        /// open undo step.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    string old = _name;
                    _name = value;
                    History.Record(new DelegateUndoUnit(() => Name = old, () => Name = value));
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public bool IsVisible { get; set; }

        public IList<VisualItem> Items
        {
            get { return _items; }
        }

        private ReadOnlyObservableList<VisualItem> _roReadOnlyItems;

        public ReadOnlyObservableList<VisualItem> ReadOnlyItems
        {
            get { return _roReadOnlyItems ?? (_roReadOnlyItems = new ReadOnlyObservableList<VisualItem>(_items)); }
        }

        public bool IsItemsVisible { get; set; }

        public bool IsItemsLocked { get; set; }

        /// <summary>
        /// The history set on the track, else the one of its timeline.
        /// </summary>
        public History UndoHistory
        {
            get
            {
                Timeline timeline = Parent as Timeline;
                return _undoHistory ?? (timeline != null ? timeline.UndoHistory : null);
            }
            set { _undoHistory = value; }
        }

        /// <summary>
        /// End of the last item, hidden items included.
        /// </summary>
        public long DurationWithInvisibleItems
        {
            get
            {
                long end = 0;
                foreach (VisualItem item in _items)
                {
                    end = Math.Max(end, item.EndTime);
                }
                return end;
            }
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public VisualItem GetNextItem(VisualItem item)
        {
            int index = _items.IndexOf(item);
            return index >= 0 && index + 1 < _items.Count ? _items[index + 1] : null;
        }

        public VisualItem GetLastItem()
        {
            return _items.Count > 0 ? _items[_items.Count - 1] : null;
        }

        public void Insert(VisualItem item, TrackOperateMode mode)
        {
            Insert(new List<VisualItem> { item }, -1, mode);
        }

        /// <summary>
        /// Inserts the items together at position; later items move right (TrackOperateMode.Insert).
        /// </summary>
        public void Insert(IList<VisualItem> items, long position)
        {
            Insert(items, position, TrackOperateMode.Insert);
        }

        /// <summary>
        /// Puts the items on the track: at their own start times (position -1), or moved together so
        /// the first starts at position. With Insert, Ripple or MoveRight the items after each new
        /// one move right by its duration.
        /// </summary>
        public void Insert(IList<VisualItem> items, long position, TrackOperateMode mode)
        {
            if (position >= 0 && items.Count > 0)
            {
                long shift = position - items[0].StartTime;
                foreach (VisualItem item in items)
                {
                    item.StartTime += shift;
                }
            }
            foreach (VisualItem item in items)
            {
                if (ShiftsNeighbours(mode))
                {
                    Shift(item.StartTime, item.Duration, null);
                }
                item.Parent = this;
                AddSorted(item);
            }
        }

        /// <summary>
        /// Takes the item off; the other items stay where they are.
        /// </summary>
        public void Remove(VisualItem item)
        {
            Remove(item, TrackOperateMode.Normal, false);
        }

        public void Remove(VisualItem item, TrackOperateMode mode)
        {
            Remove(item, mode, false);
        }

        public void Remove(IList<VisualItem> items, TrackOperateMode mode)
        {
            foreach (VisualItem item in new List<VisualItem>(items))
            {
                Remove(item, mode, false);
            }
        }

        public void Remove(IList<VisualItem> items, TrackOperateMode mode, bool keepLinked)
        {
            foreach (VisualItem item in new List<VisualItem>(items))
            {
                Remove(item, mode, keepLinked);
            }
        }

        /// <summary>
        /// Takes the item off the track; with Ripple or MoveRight the items after it close the gap.
        /// </summary>
        public void Remove(VisualItem item, TrackOperateMode mode, bool keepLinked)
        {
            if (!_items.Remove(item))
            {
                return;
            }
            item.Parent = null;
            if (ShiftsNeighbours(mode))
            {
                Shift(item.EndTime, -item.Duration, null);
            }
        }

        /// <summary>
        /// Removes the span [start, start + length) from the track: the items inside it are taken
        /// off, the items after it move left.
        /// </summary>
        public void ShiftRemove(long start, long length)
        {
            foreach (VisualItem item in new List<VisualItem>(_items))
            {
                if (item.StartTime >= start && item.EndTime <= start + length)
                {
                    Remove(item);
                }
            }
            Shift(start + length, -length, null);
        }

        /// <summary>
        /// Moves every item starting at or after position by offset frames.
        /// </summary>
        public void ShiftWithGroupedPiPs(long position, long offset)
        {
            Shift(position, offset, null);
        }

        /// <summary>
        /// Moves the item to position on the target track. Magnetic puts it right after the item
        /// before it on the target.
        /// </summary>
        public void Move(Track target, VisualItem item, long position, TrackOperateMode mode)
        {
            _items.Remove(item);
            long start = position;
            if (mode == TrackOperateMode.Magnetic || mode == TrackOperateMode.Magnet)
            {
                start = 0;
                foreach (VisualItem other in target._items)
                {
                    if (other.StartTime <= item.StartTime)
                    {
                        start = Math.Max(start, other.EndTime);
                    }
                }
            }
            item.StartTime = start;
            item.Parent = target;
            target.AddSorted(item);
        }

        /// <summary>
        /// Splits the item at a timeline position (frames): the item keeps the part before it and a
        /// copy with the rest is put after it. Null when the position is not inside the item.
        /// </summary>
        public VisualItem Cut(VisualItem item, long position)
        {
            if (item == null || !_items.Contains(item) || position <= item.StartTime || position >= item.EndTime)
            {
                return null;
            }
            long leftLength = position - item.StartTime;
            VisualItem right = item.Clone();
            right.StartTime = position;
            right.Duration = item.Duration - leftLength;
            right.LeftOffset = item.LeftOffset + leftLength;
            item.RightOffset = item.RightOffset + right.Duration;
            item.Duration = leftLength;
            right.Parent = this;
            _items.Insert(_items.IndexOf(item) + 1, right);
            return right;
        }

        /// <summary>
        /// Puts newItem where oldItem is (same start).
        /// </summary>
        public void Replace(VisualItem oldItem, VisualItem newItem, bool keepDuration, bool keepEffects)
        {
            int index = _items.IndexOf(oldItem);
            if (index < 0 || newItem == null)
            {
                return;
            }
            newItem.StartTime = oldItem.StartTime;
            oldItem.Parent = null;
            newItem.Parent = this;
            _items[index] = newItem;
        }

        public void ApplyEffectToAll(EffectItem effect)
        {
        }

        public void RemoveEffectToAll(EffectItem effect)
        {
        }

        public void UpdateEffectItemApplyToAllFlag(EffectItem effect)
        {
            NotifyPropertyChanged("EffectsToAll");
        }

        private static bool ShiftsNeighbours(TrackOperateMode mode)
        {
            return mode == TrackOperateMode.Insert || mode == TrackOperateMode.Ripple || mode == TrackOperateMode.RippleAll
                || mode == TrackOperateMode.MoveRight || mode == TrackOperateMode.Shift || mode == TrackOperateMode.ShiftAndInsert;
        }

        /// <summary>
        /// Moves every item starting at or after position by offset frames.
        /// </summary>
        public void Shift(long position, long offset)
        {
            Shift(position, offset, null);
        }

        /// <summary>
        /// Makes room for the items at the start time (the items from there move right by the
        /// shift), then puts them there one after another.
        /// </summary>
        public void ShiftInsert(IList<VisualItem> items, long startTime, long shiftDuration)
        {
            Shift(startTime, shiftDuration, null);
            long start = startTime;
            foreach (VisualItem item in items)
            {
                item.StartTime = start;
                item.Parent = this;
                AddSorted(item);
                start += item.Duration;
            }
        }

        /// <summary>
        /// Moves the items from the source track to this one at the move point, after shifting this
        /// track's items from shiftStart by shiftDuration; with copy the source keeps its items.
        /// </summary>
        public void ShiftMove(Track source, IList<VisualItem> items, long movePoint, long shiftStart, long shiftDuration, bool copy = false)
        {
            Shift(shiftStart, shiftDuration, null);
            if (items.Count == 0)
            {
                return;
            }
            long offset = movePoint - items[0].StartTime;
            foreach (VisualItem item in new List<VisualItem>(items))
            {
                VisualItem moved = copy ? item.Clone() : item;
                if (!copy && source != null)
                {
                    source._items.Remove(item);
                }
                moved.StartTime = item.StartTime + offset;
                moved.Parent = this;
                AddSorted(moved);
            }
        }

        /// <summary>
        /// ShiftMove for a selection: the moved items keep their places relative to each other.
        /// </summary>
        public void ShiftMove(Track source, IList<VisualItem> items, long movePoint, long shiftStart, long shiftDuration, IList<VisualItem> selectedItems, bool copy)
        {
            ShiftMove(source, items, movePoint, shiftStart, shiftDuration, copy);
        }

        /// <summary>
        /// Moves the items from the source track to this one so the first starts at the move point;
        /// with copy the source keeps its items.
        /// </summary>
        public void Move(Track source, IList<VisualItem> items, long movePoint, TrackOperateMode mode, bool copy)
        {
            ShiftMove(source, items, movePoint, movePoint, 0, copy);
        }

        /// <summary>
        /// Puts the new item in place of the old one; with basicEffectOnly the new item keeps only its
        /// own effects, else it takes the old one's.
        /// </summary>
        public void Replace(VisualItem oldItem, VisualItem newItem, bool basicEffectOnly)
        {
            Replace(oldItem, newItem, false, !basicEffectOnly);
        }

        /// <summary>
        /// The item before the given one (by start time); null for the first.
        /// </summary>
        public VisualItem GetPreviousItem(VisualItem item)
        {
            int index = _items.IndexOf(item);
            return index > 0 ? _items[index - 1] : null;
        }

        public void RemoveAll()
        {
            foreach (VisualItem item in new List<VisualItem>(_items))
            {
                Remove(item, TrackOperateMode.Normal);
            }
        }

        /// <summary>
        /// End of the last item.
        /// </summary>
        public long Duration
        {
            get { return DurationWithInvisibleItems; }
        }

        public TrackHeight Height { get; set; }

        /// <summary>
        /// The height (pixels) the user dragged the track to.
        /// </summary>
        public double UserDefinedHeight { get; set; }

        /// <summary>
        /// True while an item of the track is being replaced.
        /// </summary>
        public bool IsInReplacing { get; set; }

        /// <summary>
        /// The kinds of asset the track takes (bits the editor tests with &amp;): each kind of track sets its own.
        /// </summary>
        public SelleVan.Assets.Interface.AssetType SupportedItemAssetTypes { get; set; }

        /// <summary>
        /// Puts a copy of the transition on the track's clips: the first (fade in), the last (fade
        /// out) or every cut.
        /// </summary>
        public void ApplyTransition(ApplyTransitionType type, TransitionItem transition)
        {
            List<SourceItem> clips = new List<SourceItem>();
            foreach (VisualItem item in _items)
            {
                SourceItem clip = item as SourceItem;
                if (clip != null)
                {
                    clips.Add(clip);
                }
            }
            for (int i = 0; i < clips.Count; i++)
            {
                TransitionItem copy = transition == null ? null : (TransitionItem)transition.Clone();
                if (type == ApplyTransitionType.FadeIn && i == 0)
                {
                    clips[i].FadeInTransition = copy;
                }
                else if (type == ApplyTransitionType.FadeOut && i == clips.Count - 1)
                {
                    clips[i].FadeOutTransition = copy;
                }
                else if (type != ApplyTransitionType.FadeIn && type != ApplyTransitionType.FadeOut && i > 0)
                {
                    clips[i].FadeInTransition = copy;
                }
            }
        }

        /// <summary>
        /// Puts a copy of the effect of the given item on every other clip of the track.
        /// </summary>
        public void ApplyAllEffect(VisualItem appliedItem)
        {
            SourceItem source = appliedItem as SourceItem;
            if (source == null)
            {
                return;
            }
            foreach (VisualItem item in _items)
            {
                SourceItem clip = item as SourceItem;
                if (clip == null || clip == source)
                {
                    continue;
                }
                foreach (EffectItem effect in source.ReadOnlyCustomEffects)
                {
                    clip.AddCustomEffect((EffectItem)effect.Clone());
                }
            }
        }

        private void Shift(long position, long offset, VisualItem except)
        {
            foreach (VisualItem item in _items)
            {
                if (item != except && item.StartTime >= position)
                {
                    item.StartTime = Math.Max(0, item.StartTime + offset);
                }
            }
        }

        /// <summary>
        /// Records an item put on or taken off the track into the open undo step: undo takes the added
        /// item off its index and puts the removed one back there, redo the other way round.
        /// </summary>
        private void RecordItemsChange(object sender, NotifyCollectionChangedEventArgs e)
        {
            VisualItem added = e.NewItems != null ? (VisualItem)e.NewItems[0] : null;
            VisualItem removed = e.OldItems != null ? (VisualItem)e.OldItems[0] : null;
            int index = added != null ? e.NewStartingIndex : e.OldStartingIndex;
            History.Record(new DelegateUndoUnit(() => SwapItem(index, added, removed), () => SwapItem(index, removed, added)));
        }

        private void SwapItem(int index, VisualItem from, VisualItem to)
        {
            if (from != null)
            {
                _items.RemoveAt(index);
                from.Parent = null;
            }
            if (to != null)
            {
                _items.Insert(index, to);
                to.Parent = this;
            }
        }

        private void AddSorted(VisualItem item)
        {
            int index = 0;
            while (index < _items.Count && _items[index].StartTime <= item.StartTime)
            {
                index++;
            }
            _items.Insert(index, item);
        }
    }
}
