// Stand-in for the editing engine's PlayerControl: the window a media preview draws into (the presenter that hands it
// frames while playing); no window is there to repaint.

using SelleVan.Common;

namespace SelleVan.Editing
{
    public class PlayerControl
    {
        /// <summary>
        /// The presenter of the frames being played; null while nothing plays.
        /// </summary>
        public PresentHelper PresentHelper { get; set; }

        public void InvalidateVideoImage()
        {
        }
    }
}
