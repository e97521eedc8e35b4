/*
 * View model for a line segment in the timeline tree: X positions are long integers, Y positions
 * are doubles, and each setter raises change notifications only when the value actually changes.
 * LineWidth is derived from the two X values, and Timeline is found by walking up the parent
 * chain.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// RubberBandingLineViewMode
    /// </summary>
    public class RubberBandingLineViewMode : TreeViewItemViewModel
    {
        private long _X1;
        private double _Y1;
        private long _X2;
        private double _Y2;

        public long X1
        {
            get
            {
                return _X1;
            }
            set
            {
                if (_X1 != value)
                {
                    _X1 = value;
                    OnPropertyChanged("X1");
                    // LineWidth is computed rather than stored, so each change to an X endpoint
                    // must also announce it for bindings to refresh.
                    OnPropertyChanged("LineWidth");
                }
            }
        }

        public double Y1
        {
            get
            {
                return _Y1;
            }
            set
            {
                if (_Y1 != value)
                {
                    _Y1 = value;
                    OnPropertyChanged("Y1");
                }
            }
        }

        public long X2
        {
            get
            {
                return _X2;
            }
            set
            {
                if (_X2 != value)
                {
                    _X2 = value;
                    OnPropertyChanged("X2");
                    OnPropertyChanged("LineWidth");
                }
            }
        }

        public double Y2
        {
            get
            {
                return _Y2;
            }
            set
            {
                if (_Y2 != value)
                {
                    _Y2 = value;
                    OnPropertyChanged("Y2");
                }
            }
        }

        public long LineWidth
        {
            get
            {
                // For example, X1 = 100 and X2 = 350 give 250; the result is negative if X2 lies
                // left of X1.
                return X2 - X1;
            }
        }

        public TimelineViewModel Timeline
        {
            get
            {
                // The parent chain is searched on every read; the result is not cached.
                return FindParent<TimelineViewModel>();
            }
        }

        public RubberBandingLineViewMode(TreeViewItemViewModel parent) : base(parent)
        {
        }
    }
}
