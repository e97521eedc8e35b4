/*
 * View model behind a duration dialog for one or more timeline SourceItems, holding the chosen
 * duration, the stretch type and option, and the bounds the editor should offer. The constructor
 * copies the items, seeds the duration with the shortest item's length and computes Maximum;
 * changing StretchType recomputes it. Gap helpers use each item's parent Track to measure free
 * space before the next item. One ApplySettings overload trims items through an
 * ExpressTrackOperation, the other stretches them directly; both wrap the edits in a History unit
 * that is committed only when an item changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleVan.Editing;
using SelleVan.Common;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.EditingUI
{
    public class DurationSettingViewModel : ViewModeBase
    {
        #region Members

        private IList<SourceItem> _items;
        private StretchType _stretchType;
        private StretchOption _stretchOption;
        private long _duration;
        private long _minimum;
        private long _maximum;

        private double _framerate;
        private History _history;
        private long _timelinedur;
        private bool _isShowGap;

        /// <summary>
        /// Upper bound in seconds for Maximum whenever no gap limits the duration; it is converted
        /// to frames with the current frame rate.
        /// </summary>
        private const long MaxDurationInSeconds = 7200; // 2 hours

        #endregion


        #region Initialization & Finalization

        public DurationSettingViewModel(History history, double framerate, long timelineduration,
                                        IEnumerable<SourceItem> list, bool isShowGap)
        {

            // Rejecting null and empty lists guarantees that every later _items.ElementAt(0) has
            // an element.
            if (list == null)
            {
                throw new ArgumentNullException();
            }

            if (list.Count() == 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Copies the sequence so Count and ElementAt work on a fixed list instead of
            // re-enumerating the caller's collection.
            _items = new List<SourceItem>(list);

            _stretchType = StretchType.MoveNeighboringItems;
            // _items must already be assigned because IsUseGapEnabled reads it; moving neighbours
            // is kept only for a single item with a positive gap, otherwise Fill is used. Fields
            // are written directly here, so no change notifications fire during construction.
            if (!IsUseGapEnabled)
            {
                _stretchType = StretchType.Fill;
            }
            _stretchOption = StretchOption.SetDuration;

            _framerate = framerate;
            _history = history;
            _timelinedur = timelineduration;
            _isShowGap = isShowGap;
            _minimum = 1; // Will always be at least 1 frame
            // Seeds Duration with the shortest selected item, e.g. items of 90 and 150 frames give
            // 90.
            _duration = _items.Select(item => item.Duration).Min();
            // Must run after _framerate is set, since the fallback Maximum is derived from it.
            UpdateRange();
        }

        #endregion


        #region Properties

        public StretchType StretchType
        {
            get
            {
                return _stretchType;
            }

            set
            {
                if (_stretchType != value)
                {
                    StretchType oldValue = _stretchType;
                    _stretchType = value;

                    OnPropertyChanged("StretchType");
                    // Recomputing the range after notifying means switching to or from
                    // MoveNeighboringItems updates Maximum, which raises its own notification.
                    OnStretchTypeChanged(oldValue, _stretchType);
                }
            }
        }

        public bool IsShowGap
        {
            get { return _isShowGap; }
        }

        public StretchOption StretchOption
        {
            get
            {
                return _stretchOption;
            }

            set
            {
                if (_stretchOption != value)
                {
                    StretchOption oldValue = _stretchOption;
                    _stretchOption = value;

                    OnPropertyChanged("StretchOption");
                    OnStretchOptionChanged(oldValue, _stretchOption);
                }
            }
        }

        /// <summary>
        /// True only for a single item that ends before the timeline duration, is not last on its
        /// Track, and has a positive gap to the next item.
        /// </summary>
        public bool IsAutoFillGapEnabled
        {
            get
            {
                if (_items == null || _items.Count() != 1)
                {
                    return false;
                }

                SourceItem item = _items.ElementAt(0);

                if (_timelinedur <= item.StartTime + item.Duration)
                {
                    return false;
                }
                else
                {
                    if (IsLastItemOfTrack(item))
                        return false;
                }

                if (GetGap(item) <= 0)
                {
                    return false;
                }

                return true;
            }
        }

        public long Duration
        {
            get
            {
                return _duration;
            }

            // Stores the value as given; Minimum and Maximum are published for the editor but not
            // enforced here.
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged("Duration");
                }
            }
        }

        public long Minimum
        {
            get
            {
                return _minimum;
            }

            private set
            {
                if (_minimum != value)
                {
                    _minimum = value;
                    OnPropertyChanged("Minimum");
                }
            }
        }

        public long Maximum
        {
            get
            {
                return _maximum;
            }

            private set
            {
                if (_maximum != value)
                {
                    _maximum = value;
                    OnPropertyChanged("Maximum");
                }
            }
        }

        public double FrameRate
        {
            get
            {
                return _framerate;
            }
        }

        public bool IsOverwriteEnabled
        {
            get
            {
                return ItemsCount == 1;
            }
        }

        public bool IsUseGapEnabled
        {
            get
            {
                // The count is tested first, so GetGap runs only when exactly one item exists.
                return ItemsCount == 1 && GetGap(_items.ElementAt(0)) > 0;
            }
        }

        private int ItemsCount
        {
            get
            {
                if (_items != null)
                {
                    return _items.Count();
                }

                return 0;
            }
        }

        #endregion

        #region Helpers

        private static bool IsLastItemOfTrack(SourceItem item)
        {
            Track track = item.Parent as Track;
            // An item without a Track parent counts as last, which also turns auto-fill off for
            // it.
            return track == null || track.GetLastItem() == item;
        }

        /// <summary>
        /// Measures free frames between the item's end and the next item's start: an item at 100
        /// lasting 50 with the next item at 180 gives 30. Returns 0 with no parent Track or no next
        /// item, and a negative value when the next item starts before this one ends.
        /// </summary>
        private static long GetGap(SourceItem item)
        {
            long gap = 0;
            Track track = item.Parent as Track;

            if (track != null)
            {
                VisualItem next = track.GetNextItem(item);
                if (next != null)
                {
                    gap = next.StartTime - (item.StartTime + item.Duration);
                }
            }

            return gap;
        }

        private void OnStretchTypeChanged(StretchType oldValue, StretchType newValue)
        {
            UpdateRange();
        }

        /// <summary>
        /// With MoveNeighboringItems and a positive gap after the first item, Maximum is its
        /// duration plus that gap (50 + 30 = 80 above), so the item can grow only into the free
        /// space; every other case gets two hours of frames.
        /// </summary>
        private void UpdateRange()
        {
            if (StretchType == StretchType.MoveNeighboringItems)
            {
                SourceItem item = _items.ElementAt(0);
                var gap = GetGap(item);
                if (gap > 0)
                {
                    Maximum = item.Duration + gap;
                    return;
                }
            }

            Maximum = SecondsToFrameCount(MaxDurationInSeconds, _framerate);
            
        }

        private void OnStretchOptionChanged(StretchOption oldValue, StretchOption newValue)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null operation does nothing and starts no history unit. For SetDuration each item
        /// whose length differs is trimmed by the difference, e.g. Duration 120 and an item of 100
        /// trims by +20; AutoFillGap changes nothing here, so the unit is flushed.
        /// </summary>
        public void ApplySettings(ExpressTrackOperation operation)
        {
            if (operation != null)
            {
                _history.Start("Undo_Unit_SetDurationInExpressEditing", EditingViewSolution.OnTimelineChanged);

                bool updateHistory = false;

                switch (_stretchOption)
                {
                    case StretchOption.SetDuration:
                        {
                            foreach (var item in _items)
                            {
                                if (Duration != item.Duration)
                                {
                                    updateHistory = true;
                                    operation.Trim(item, Duration - item.Duration, false, false);
                                }
                            }

                            break;
                        }

                    case StretchOption.AutoFillGap:

                        break;
                }

                // The history is committed only when something changed; an unchanged item records
                // no undo unit, and the step is closed without one.
                if (updateHistory)
                {
                    _history.Commit();
                }
                else
                {
                    _history.Flush();
                }
            }
        }

        /// <summary>
        /// Stretches items directly, each inside its Track's BeginUpdate and EndUpdate; under
        /// SetDuration, items whose parent isn't a Track are not stretched.
        /// </summary>
        public void ApplySettings()
        {
            _history.Start("Undo_Unit_SetDuration", EditingViewSolution.OnTimelineChanged);
            bool updateHistory = false;


            switch (_stretchOption)
            {
                case StretchOption.SetDuration:
                    {
                        foreach (SourceItem item in _items)
                        {
                            if (Duration != item.Duration)
                            {
                                updateHistory = true;

                                Track track = item.Parent as Track;
                                if (track != null)
                                {
                                    track.BeginUpdate();

                                    item.StretchDuration(Duration - item.Duration, StretchType);

                                    track.EndUpdate();
                                }
                            }
                        }

                        break;
                    }

                // Auto-fill ignores the chosen StretchType and always moves neighbours, extending
                // each item by its own gap; the unit is committed if any gap was non-zero.
                case StretchOption.AutoFillGap:
                    {
                        foreach (SourceItem item in _items)
                        {
                            long gap = GetGap(item);
                            item.StretchDuration(gap, StretchType.MoveNeighboringItems);
                            if (!updateHistory && gap != 0)
                            {
                                updateHistory = true;
                            }
                        }

                        break;
                    }
            }

            if (updateHistory)
            {
                _history.Commit();
            }
            else
            {
                _history.Flush();
            }
        }

        /// <summary>
        /// Multiplies and truncates toward zero: 7200 seconds at 25 fps gives 180000 frames, at 30
        /// fps 216000.
        /// </summary>
        private static long SecondsToFrameCount(long seconds, double framerate)
        {
            return (int)(seconds * framerate);
        }

        #endregion
    }
}
