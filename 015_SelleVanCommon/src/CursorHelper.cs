/*
 * Maps each editing gesture of the timeline and preview to a stock cursor from Cursors, so callers
 * ask for a gesture rather than a specific cursor. Several gestures share one cursor. All eight
 * rotation handles and key-frame selection give Hand. Trimming and edge selection give SizeWE,
 * roll and slip give ScrollWE. Each getter returns the shared Cursors instance and creates
 * nothing.
 */
using System.Windows.Input;

namespace SelleVan.Common
{
    /// <summary>
    /// The cursors the timeline and the preview show while editing, taken from the system cursors.
    /// </summary>
    public static class CursorHelper
    {
        /// <summary>
        /// The No cursor, shown where an edit is not allowed.
        /// </summary>
        public static Cursor Prohibition { get { return Cursors.No; } }
        public static Cursor SizeNS { get { return Cursors.SizeNS; } }
        public static Cursor SizeWE { get { return Cursors.SizeWE; } }
        public static Cursor SizeNESW { get { return Cursors.SizeNESW; } }
        public static Cursor SizeNWSE { get { return Cursors.SizeNWSE; } }
        /// <summary>
        /// Every side and corner rotation handle returns the same Hand cursor, so the cursor alone
        /// does not tell them apart.
        /// </summary>
        public static Cursor RotationTop { get { return Cursors.Hand; } }
        public static Cursor RotationBottom { get { return Cursors.Hand; } }
        public static Cursor RotationLeft { get { return Cursors.Hand; } }
        public static Cursor RotationRight { get { return Cursors.Hand; } }
        public static Cursor RotationLeftTop { get { return Cursors.Hand; } }
        public static Cursor RotationLeftBottom { get { return Cursors.Hand; } }
        public static Cursor RotationRightTop { get { return Cursors.Hand; } }
        public static Cursor RotationRightBottom { get { return Cursors.Hand; } }
        /// <summary>
        /// Trim and the edge selections below share SizeWE with the plain horizontal resize.
        /// </summary>
        public static Cursor TrimLeft { get { return Cursors.SizeWE; } }
        public static Cursor TrimRight { get { return Cursors.SizeWE; } }
        public static Cursor SelectLeft { get { return Cursors.SizeWE; } }
        public static Cursor SelectRight { get { return Cursors.SizeWE; } }
        public static Cursor SelectLeftRight { get { return Cursors.SizeWE; } }
        public static Cursor SelectRectangular { get { return Cursors.Cross; } }
        public static Cursor KeyFrameSelect { get { return Cursors.Hand; } }
        /// <summary>
        /// Cut uses the IBeam cursor.
        /// </summary>
        public static Cursor Cut { get { return Cursors.IBeam; } }
        public static Cursor Roll { get { return Cursors.ScrollWE; } }
        public static Cursor Slip { get { return Cursors.ScrollWE; } }
    }
}
