// Stand-in for the editing engine's VisualItem: an item placed on a track, with its start, duration and the part of its source it shows.

using System;
using SelleVan.Assets.Interface;
using SelleVan.Utilities.UndoRedo;

using SelleVan.Movie.Interface;

namespace SelleVan.Editing
{
    public class VisualItem : SelleVan.Common.DataNode, SelleVan.Movie.Interface.IMovieItem
    {
        /// <summary>
        /// A plain item stands for itself.
        /// </summary>
        public virtual object GetVirtualItem
        {
            get { return this; }
        }

        private readonly MarkerManager _clipMarkerManager = new MarkerManager();

        /// <summary>
        /// The markers the user put on the clip.
        /// </summary>
        public MarkerManager ClipMarkerManager
        {
            get { return _clipMarkerManager; }
        }

        private long _startTime;
        private long _duration;
        private long _leftOffset;
        private long _rightOffset;
        private bool _isSelected;

        public VisualItem()
        {
            GroupType = ItemGroupType.None;
        }

        private SelleVan.Utilities.UndoRedo.History _undoHistory;

        public string Name { get; set; }

        /// <summary>
        /// A note kept with the item (e.g. what made it).
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Frames a second of the movie the item was made for.
        /// </summary>
        public double FrameRate { get; set; }

        /// <summary>
        /// The frame shown for the item.
        /// </summary>
        public FrameSource ThumbnailSource { get; set; }

        /// <summary>
        /// True while the item's black bars are removed.
        /// </summary>
        public bool IsRidBlackEdge { get; set; }

        /// <summary>
        /// Speed of the clip against its source (1 = as recorded).
        /// </summary>
        public double ZoomRatio { get; set; } = 1.0;

        public bool IsZoomed
        {
            get { return ZoomRatio > 0 && ZoomRatio != 1.0; }
        }

        /// <summary>
        /// Moves the part of the source the item shows by offset frames, keeping its place and length;
        /// it stops at the source's start and end.
        /// </summary>
        public void Slip(long offset)
        {
            long limited = System.Math.Max(-LeftOffset, System.Math.Min(offset, RightOffset));
            LeftOffset += limited;
            RightOffset -= limited;
        }

        /// <summary>
        /// Moves one edge by offset frames, clamped to what the source and the item allow; the left
        /// edge moves the item's start with it.
        /// </summary>
        public void Trim(bool isLeft, long offset)
        {
            TrimEx(isLeft, offset, true);
        }

        /// <summary>
        /// The history set on the item, else the one of its track.
        /// </summary>
        public SelleVan.Utilities.UndoRedo.History UndoHistory
        {
            get
            {
                Track track = Parent as Track;
                return _undoHistory ?? (track != null ? track.UndoHistory : null);
            }
            set { _undoHistory = value; }
        }

        public AssetId AssetID { get; set; }

        public AssetType AssetType { get; set; }

        public ItemType ItemType { get; set; }

        public ItemId ItemID { get; set; }

        public ItemGroupType GroupType { get; set; }

        public Guid GroupID { get; set; }

        public long StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    long old = _startTime;
                    _startTime = value;
                    History.Record(new DelegateUndoUnit(() => StartTime = old, () => StartTime = value));
                    NotifyPropertyChanged("StartTime");
                }
            }
        }

        public long Duration
        {
            get { return _duration; }
            set
            {
                if (_duration != value)
                {
                    long old = _duration;
                    _duration = value;
                    History.Record(new DelegateUndoUnit(() => Duration = old, () => Duration = value));
                    NotifyPropertyChanged("Duration");
                }
            }
        }

        public long EndTime
        {
            get { return StartTime + Duration; }
        }

        /// <summary>
        /// Frames of the source cut away before the shown part.
        /// </summary>
        public long LeftOffset
        {
            get { return _leftOffset; }
            set
            {
                if (_leftOffset != value)
                {
                    long old = _leftOffset;
                    _leftOffset = value;
                    History.Record(new DelegateUndoUnit(() => LeftOffset = old, () => LeftOffset = value));
                }
            }
        }

        /// <summary>
        /// Frames of the source cut away after the shown part.
        /// </summary>
        public long RightOffset
        {
            get { return _rightOffset; }
            set
            {
                if (_rightOffset != value)
                {
                    long old = _rightOffset;
                    _rightOffset = value;
                    History.Record(new DelegateUndoUnit(() => RightOffset = old, () => RightOffset = value));
                }
            }
        }

        /// <summary>
        /// Length of the whole source in frames.
        /// </summary>
        public long NativeMediaDuration
        {
            get { return LeftOffset + Duration + RightOffset; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// A new item of the same kind with the same source, place and length, on no track.
        /// </summary>
        public virtual VisualItem Clone()
        {
            VisualItem copy = (VisualItem)Activator.CreateInstance(GetType());
            copy.Name = Name;
            copy.AssetID = AssetID;
            copy.AssetType = AssetType;
            copy.ItemType = ItemType;
            copy.ItemID = ItemID;
            copy.GroupType = GroupType;
            copy.GroupID = GroupID;
            copy.StartTime = StartTime;
            copy.Duration = Duration;
            copy.LeftOffset = LeftOffset;
            copy.RightOffset = RightOffset;
            copy._undoHistory = _undoHistory;
            return copy;
        }

        public void Trim(bool isLeft, long offset, bool moveStart)
        {
            Trim(isLeft, offset, moveStart, 0);
        }

        /// <summary>
        /// Moves one edge by offset frames within the source: a positive offset moves the edge to the
        /// right. The left edge moves the item's start with it when moveStart is set, else the item keeps
        /// its start and the following clips stay clear of it (the editor shifts them by the change in
        /// length). A trim that leaves the
        /// item shorter than minDuration (at least one frame) or runs past the source throws.
        /// </summary>
        public void Trim(bool isLeft, long offset, bool moveStart, long minDuration)
        {
            long min = Math.Max(1, minDuration);
            if (isLeft)
            {
                if (Duration - offset < min || LeftOffset + offset < 0)
                {
                    throw new ArgumentOutOfRangeException("offset");
                }
                LeftOffset += offset;
                Duration -= offset;
                if (moveStart)
                {
                    StartTime += offset;
                }
            }
            else
            {
                if (Duration + offset < min || RightOffset - offset < 0)
                {
                    throw new ArgumentOutOfRangeException("offset");
                }
                RightOffset -= offset;
                Duration += offset;
            }
        }

        /// <summary>
        /// Trim that clamps the offset to what the source and the item allow instead of throwing.
        /// </summary>
        public void TrimEx(bool isLeft, long offset, bool moveStart)
        {
            long limited = offset;
            if (isLeft)
            {
                limited = Math.Max(-LeftOffset, Math.Min(offset, Duration - 1));
            }
            else
            {
                limited = Math.Min(RightOffset, Math.Max(offset, 1 - Duration));
            }
            if (limited != 0)
            {
                Trim(isLeft, limited, moveStart, 1);
            }
        }
    }
}
