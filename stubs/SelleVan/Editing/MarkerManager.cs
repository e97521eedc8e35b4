// Stand-in for the editing engine's MarkerManager: the markers of an item (clip markers or beat markers) in position order; changes are undoable.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    public class MarkerManager
    {
        private readonly ObservableCollection<Marker> _markers = new ObservableCollection<Marker>();

        /// <summary>
        /// The markers in position order; views follow its changes.
        /// </summary>
        public ObservableCollection<Marker> ReadOnlyMarkers
        {
            get { return _markers; }
        }

        public bool CanRemoveAll()
        {
            return _markers.Count > 0;
        }

        public void Add(Marker marker)
        {
            if (marker == null || _markers.Contains(marker))
            {
                return;
            }
            Insert(marker);
            History.Record(new DelegateUndoUnit(() => _markers.Remove(marker), () => Insert(marker)));
        }

        public void AddRange(IEnumerable<Marker> markers)
        {
            foreach (Marker marker in markers)
            {
                Add(marker);
            }
        }

        /// <summary>
        /// Adds the markers without recording an undo step.
        /// </summary>
        public void AddRangeEx(IEnumerable<Marker> markers)
        {
            foreach (Marker marker in markers)
            {
                if (marker != null && !_markers.Contains(marker))
                {
                    Insert(marker);
                }
            }
        }

        public void Remove(Marker marker)
        {
            int index = _markers.IndexOf(marker);
            if (index < 0)
            {
                return;
            }
            _markers.RemoveAt(index);
            History.Record(new DelegateUndoUnit(() => _markers.Insert(index, marker), () => _markers.Remove(marker)));
        }

        public void RemoveAll()
        {
            List<Marker> removed = _markers.ToList();
            _markers.Clear();
            History.Record(new DelegateUndoUnit(() => AddRangeEx(removed), () => _markers.Clear()));
        }

        /// <summary>
        /// Removes the detected markers, keeping the ones placed by hand.
        /// </summary>
        public void RemoveAllButManually()
        {
            foreach (Marker marker in _markers.Where(m => m.MarkerType != ClipMarkerType.RhythmDefined).ToList())
            {
                Remove(marker);
            }
        }

        /// <summary>
        /// Removes every marker without recording an undo step.
        /// </summary>
        public void RemoveAllEx()
        {
            _markers.Clear();
        }

        /// <summary>
        /// True when the user placed a marker by hand (not found by beat detection).
        /// </summary>
        public bool ContainManuallyMarker()
        {
            return _markers.Any(m => m.MarkerType == ClipMarkerType.RhythmDefined);
        }

        public List<Marker> GetManuallyMarkers()
        {
            return _markers.Where(m => m.MarkerType == ClipMarkerType.RhythmDefined).ToList();
        }

        private void Insert(Marker marker)
        {
            int index = 0;
            while (index < _markers.Count && _markers[index].Position <= marker.Position)
            {
                index++;
            }
            _markers.Insert(index, marker);
        }
    }
}
