using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The colour a clip marker is drawn in for each kind of marker, both ways.
    /// </summary>
    public static class ClipMarkerHelper
    {
        private static readonly Dictionary<ClipMarkerType, Brush> _brushes = new Dictionary<ClipMarkerType, Brush>
        {
            { ClipMarkerType.ManualSet, Brushes.Orange },
            { ClipMarkerType.RhythmDefined, Brushes.Red },
            { ClipMarkerType.RhythmDetect, Brushes.DodgerBlue },
        };

        public static Brush ConvertMarkerTypeToBrush(ClipMarkerType type)
        {
            Brush brush;
            return _brushes.TryGetValue(type, out brush) ? brush : Brushes.Orange;
        }

        /// <summary>
        /// A brush that is not a marker colour gives a marker set by hand.
        /// </summary>
        public static ClipMarkerType ConvertBrushToMarkerType(Brush brush)
        {
            foreach (KeyValuePair<ClipMarkerType, Brush> pair in _brushes.Where(p => p.Value.Equals(brush)))
            {
                return pair.Key;
            }
            return ClipMarkerType.ManualSet;
        }
    }
}
