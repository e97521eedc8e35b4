using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The dragging adorner of an easy-mode track: draws the dragged items over the track as the
    /// timeline's track does.
    /// </summary>
    public class EasyModeTrackDraggingAdroner : TrackDraggingAdroner
    {
        public EasyModeTrackDraggingAdroner(UIElement element)
            : base(element)
        {
        }
    }
}
