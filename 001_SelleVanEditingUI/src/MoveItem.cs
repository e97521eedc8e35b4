/*
 * Holds the state of a move of timeline items: the selected items and tracks, plus the start
 * track, start item, original point and left offset that callers set. The derived properties are
 * recomputed from the current SelectItems on every read. They give the earliest-starting item, the
 * latest-ending item and the span of track indices the selection covers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Forms;

using SelleVan.Editing;
using SelleVan.Movie.Interface;
using SelleVan.Assets.Interface;
using NVEditing = SelleVan.Editing;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public sealed class MoveItem
    {
        private List<VisualItemViewModel> _selectItems;

        /// <summary>
        /// Created on first read, so the getter returns null only if it is never read before null
        /// is assigned.
        /// </summary>
        public List<VisualItemViewModel> SelectItems
        {
            get
            {
                if (this._selectItems == null)
                {
                    this._selectItems = new List<VisualItemViewModel>();
                }
                return this._selectItems;
            }
            set
            {
                this._selectItems = value;
            }
        }

        private List<TrackViewModel> _selectTracks;

        public List<TrackViewModel> SelectTracks
        {
            get
            {
                if (this._selectTracks == null)
                {
                    this._selectTracks = new List<TrackViewModel>();
                }
                return this._selectTracks;
            }
            set
            {
                this._selectTracks = value;
            }
        }

        public int StartTrackIndex { get; set; }
        public double OriginalPoint { get; set; }


        public VisualItemViewModel StartItem { get; set; }

        /// <summary>
        /// OrderBy is stable, so on equal start times the first such item in list order is
        /// returned; an empty selection gives null.
        /// </summary>
        public VisualItemViewModel LeftItem
        {
            get
            {
                return this.SelectItems.OrderBy(item => item.StartTime).FirstOrDefault();
            }
        }

        public double DefaultLeftOffset { get; set; }



        /// <summary>
        /// An item's end is its start plus its duration. On ties LastOrDefault returns the last
        /// equal item in list order, and an empty selection gives null.
        /// </summary>
        public VisualItemViewModel RightItem
        {
            get
            {
                return this.SelectItems.OrderBy(item => item.StartTime + item.Duration).LastOrDefault();
            }
        }

        /// <summary>
        /// Min and Max on an empty selection throw InvalidOperationException, so these need at
        /// least one selected item.
        /// </summary>
        public int TopTrackIndex
        {
            get
            {
                return this.SelectItems.Min(item => item.ParentTrack.GetTrackIndex());
            }
        }

        public int BottomTrackIndex
        {
            get
            {
                return this.SelectItems.Max(item => item.ParentTrack.GetTrackIndex());
            }
        }

        /// <summary>
        /// Counts track steps, not tracks: items on tracks 2 and 5 give 3, and items on a single
        /// track give 0.
        /// </summary>
        public int CrossTrackNumber
        {
            get
            {
                return this.BottomTrackIndex - this.TopTrackIndex;
            }
        }
    }
}
