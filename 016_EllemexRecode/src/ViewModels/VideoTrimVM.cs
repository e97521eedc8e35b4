/*
 * Edits a trim range for a media item against a known duration, keeping the start at or before the
 * end and both within 0 to the duration. An end of -1 ticks means "until the end"; the getters
 * turn it into the duration and the setters store it for any end at or beyond the duration. The
 * three Range properties are linked, so each change re-raises the dependent notifications. Edits
 * reach the item only through UpdateMediaItem or ResetMediaItem.
 */
using System;
using System.Windows.Input;
using Ellemex.Recode.Helper;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.ViewModels
{
    public class VideoTrimVM : NotifyPropertyBase
    {
        private TrimRange _trimRange;
        private IMediaItem _mediaItem;
        private TimeSpan _duration;

        public event EventHandler OnModifyed = delegate { };

        /// <summary>
        /// Each read of this property builds a new command; parameters that are not TimeSpan values
        /// are ignored.
        /// </summary>
        public ICommand SetTrimStartCommand
        {
            get
            {
                return new RelayCommand(o =>
                    {
                        if (o is TimeSpan)
                        {
                            RangeStart = (TimeSpan)o;
                        }
                    });
            }
        }

        public ICommand SetTrimEndCommand
        {
            get
            {
                return new RelayCommand(o =>
                    {
                        if (o is TimeSpan)
                        {
                            RangeEnd = (TimeSpan)o;
                        }
                    });
            }
        }

        public VideoTrimVM(IMediaItem mediaItem, TimeSpan duration)
        {
            // At construction _trimRange is still null, so ResetMediaItem never returns early, and
            // _duration is still zero until SetDuration runs.
            ResetMediaItem(mediaItem);
            SetDuration(duration);
        }

        public void ResetMediaItem(IMediaItem mediaItem)
        {
            if (_mediaItem == mediaItem && _trimRange != null)
            {
                return;
            }

            UpdateMediaItem();
            _mediaItem = mediaItem;
            _trimRange = (_mediaItem != null) ? _mediaItem.Trim : new TrimRange();
            ReportPropertyChanged("RangeStart");
            ReportPropertyChanged("RangeEnd");
            ReportPropertyChanged("RangeDuration");
        }

        /// <summary>
        /// Every Range getter depends on the duration, so all three are re-announced.
        /// </summary>
        public void SetDuration(TimeSpan value)
        {
            if (_duration != value)
            {
                _duration = value;
                ReportPropertyChanged("RangeStart");
                ReportPropertyChanged("RangeEnd");
                ReportPropertyChanged("RangeDuration");
            }
        }

        public TimeSpan RangeDuration
        {
            get
            {
                return RangeEnd.Subtract(RangeStart);
            }

            // Uses the raw stored start. With a duration of 10s and a start of 3s, a value of 4s
            // sets the end to 7s, while 9s sets the end to 10s, which is stored as -1, so
            // RangeDuration reads 7s.
            set
            {
                if (value.Ticks < 0)
                {
                    RangeEnd = RangeStart;
                }
                else if (_trimRange.Start + value > _duration)
                {
                    RangeEnd = _duration;
                }
                else
                {
                    RangeEnd = _trimRange.Start + value;
                }
            }
        }

        public TimeSpan RangeStart
        {
            // Clamps only the value read, never the stored start.
            get { return _trimRange.Start > _duration ? _duration : _trimRange.Start; }
            set
            {
                if (_trimRange.Start != value)
                {
                    // Negative values become 0, and values past the end are pinned to it: with the
                    // end at 8s, setting 9s stores 8s and the duration becomes 0.
                    if (value.Ticks < 0)
                    {
                        _trimRange.Start = new TimeSpan(0);
                    }
                    else if (value > RangeEnd)
                    {
                        _trimRange.Start = RangeEnd;
                    }
                    else
                    {
                        _trimRange.Start = value;
                    }

                    OnModifyed(this, EventArgs.Empty);
                    ReportPropertyChanged("RangeStart");
                    ReportPropertyChanged("RangeDuration");
                }
            }
        }

        public TimeSpan RangeEnd
        {
            get { return _trimRange.End.Ticks == -1 ? _duration : _trimRange.End; }
            set
            {
                // Compared with the raw stored end, so an end equal to the duration passes this
                // check even when the stored value is -1.
                if (value != _trimRange.End)
                {
                    if (value < RangeStart)
                    {
                        _trimRange.End = RangeStart;
                    }
                    else
                    {
                        // With a duration of 10s, setting 12s stores -1, which reads back as 10s.
                        _trimRange.End = (value >= _duration) ? TimeSpan.FromTicks(-1) : value;
                    }

                    OnModifyed(this, EventArgs.Empty);
                    ReportPropertyChanged("RangeEnd");
                    ReportPropertyChanged("RangeDuration");
                }
            }
        }

        public void UpdateMediaItem()
        {
            if (_mediaItem != null)
            {
                _mediaItem.Trim = _trimRange;
            }
        }

        public void RevertToOriginal()
        {
            // Listeners are told only when a non-empty range is discarded; the fresh range reaches
            // the media item only on a later UpdateMediaItem or ResetMediaItem.
            if ((_trimRange != null) && (_trimRange.IsEmpty() == false))
            {
                OnModifyed(this, EventArgs.Empty);
            }
            _trimRange = new TrimRange();
            ReportPropertyChanged("RangeStart");
            ReportPropertyChanged("RangeEnd");
            ReportPropertyChanged("RangeDuration");
        }
    }
}
