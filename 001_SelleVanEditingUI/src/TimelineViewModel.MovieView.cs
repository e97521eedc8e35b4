/*
 * Exposes the timeline to movie-level code through two small adapters, TimelineTimeShow and
 * TimelineSelected, which hold only a reference to the timeline and read its CurrentTime, items
 * and SelectItems each time one of their members is read. The same partial class also acts as a
 * snapping source. GetMagnetPosList supplies the positions that dragged items snap to, and
 * ShowMagnetIndicator and HideMagnetIndicator manage one arrow adorner through the shared
 * _magnetAdorner field. IsShowMagnetIndicator follows whether that arrow was actually placed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The timeline as a movie view (its shown time and selection) and as a magnetic object (the
    /// time cursor and the mark in/out points attract dragged items).
    /// </summary>
    public partial class TimelineViewModel
    {
        /// <summary>
        /// The arrow currently placed in the adorner layer, or null when none is shown. Show and
        /// Hide share it, so only the last arrow added is tracked.
        /// </summary>
        private Adorner _magnetAdorner;

        public ITimeShow TimeShow
        {
            // A new wrapper is made on every read. Its values are taken when its members are read,
            // not when the wrapper is created.
            get { return new TimelineTimeShow(this); }
        }

        public ISelected Selected
        {
            get { return new TimelineSelected(this); }
        }

        /// <summary>
        /// The cursor always comes first. A mark point is added only when it is zero or more, and
        /// MarkOut is skipped when it equals MarkIn. Example: CurrentTime 500 with MarkIn and
        /// MarkOut both 200 gives {500, 200}.
        /// </summary>
        public List<long> GetMagnetPosList()
        {
            List<long> positions = new List<long> { CurrentTime };
            if (MarkIn >= 0)
            {
                positions.Add(MarkIn);
            }
            if (MarkOut >= 0 && MarkOut != MarkIn)
            {
                positions.Add(MarkOut);
            }
            return positions;
        }

        /// <summary>
        /// Shows an arrow over the timeline at the attracting position; -1 shows nothing.
        /// </summary>
        public void ShowMagnetIndicator(long magnetedPos, TimelineMagnetAction action)
        {
            // Removing the earlier arrow before replacing the reference matters. Otherwise the old
            // adorner would stay in the layer with nothing left pointing at it.
            HideMagnetIndicator(action);
            if (magnetedPos == -1 || timelineCtrl == null)
            {
                return;
            }
            // GetAdornerLayer gives null when no adorner layer sits above the control. In that
            // case nothing is shown and IsShowMagnetIndicator stays false from the Hide call
            // above.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(timelineCtrl);
            if (layer != null)
            {
                // The time is turned into a horizontal pixel offset at the current Zoom, so the
                // arrow lines up with the time ruler at any zoom level.
                _magnetAdorner = new MagnetDownArrowAdorner(timelineCtrl, TimeLineConstant.ConvertTimeToUIWidth(Zoom, magnetedPos), 0);
                layer.Add(_magnetAdorner);
                IsShowMagnetIndicator = true;
            }
        }

        public void HideMagnetIndicator(TimelineMagnetAction action)
        {
            if (_magnetAdorner != null && timelineCtrl != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(timelineCtrl);
                if (layer != null)
                {
                    layer.Remove(_magnetAdorner);
                }
            }
            // This is cleared even when no layer was found, so a later Show starts from a clean
            // state.
            _magnetAdorner = null;
            IsShowMagnetIndicator = false;
        }

        public bool IsShowMagnetIndicator { get; set; }

        private class TimelineTimeShow : ITimeShow
        {
            private readonly TimelineViewModel _timeline;

            public TimelineTimeShow(TimelineViewModel timeline)
            {
                _timeline = timeline;
            }

            public long CurrentTime
            {
                get { return _timeline.CurrentTime; }
            }

            public List<IMovieItem> ItemsUnderCurrentTime
            {
                get
                {
                    long time = _timeline.CurrentTime;
                    // An item covers the half-open range [StartTime, StartTime + Duration).
                    // Example: with start 1000 and duration 500, time 1000 counts and 1500 does
                    // not, so at a cut only the following item is returned.
                    return _timeline.GetAllItems()
                        .Where(item => item.DataModel != null && item.StartTime <= time && time < item.StartTime + item.Duration)
                        .Select(item => (IMovieItem)item.DataModel)
                        .ToList();
                }
            }
        }

        private class TimelineSelected : ISelected
        {
            private readonly TimelineViewModel _timeline;

            public TimelineSelected(TimelineViewModel timeline)
            {
                _timeline = timeline;
            }

            public List<IMovieItem> SelectedItems
            {
                // Selected items that have no DataModel are left out, so the count can be lower
                // than SelectItems.Count.
                get { return _timeline.SelectItems.Where(item => item.DataModel != null).Select(item => (IMovieItem)item.DataModel).ToList(); }
            }

            public List<IMovieItem> SelectedItemsUnderCurrentTime
            {
                get
                {
                    long time = _timeline.CurrentTime;
                    return _timeline.SelectItems
                        .Where(item => item.DataModel != null && item.StartTime <= time && time < item.StartTime + item.Duration)
                        .Select(item => (IMovieItem)item.DataModel)
                        .ToList();
                }
            }

            /// <summary>
            /// The one selected item; setting it selects only that item.
            /// </summary>
            public IMovieItem OnlySelectedItem
            {
                // Gives null when nothing or several items are selected.
                get { return _timeline.SelectItems.Count == 1 ? _timeline.SelectItems[0].DataModel : null; }
                set
                {
                    // The setter changes only the IsSelected flags of the data models; it does not
                    // touch SelectItems. Setting null clears the flag on every item.
                    foreach (VisualItemViewModel item in _timeline.GetAllItems())
                    {
                        if (item.DataModel != null)
                        {
                            item.DataModel.IsSelected = item.DataModel == value;
                        }
                    }
                }
            }
        }
    }
}
