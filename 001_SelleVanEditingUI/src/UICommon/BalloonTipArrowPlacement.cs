using System.Windows;

namespace SelleVan.EditingUI.UICommon
{
    /// <summary>
    /// Specifies where the tip should point on its border
    /// </summary>
    public enum BalloonTipArrowPlacement
    {
        /// <summary>
        /// Tip won't be visible
        /// </summary>
        None,

        /// <summary>
        /// Tip will be on top-left corner
        /// </summary>
        TopLeft,

        /// <summary>
        /// Tip will be on top-right corner
        /// </summary>
        TopRight,

        /// <summary>
        /// Tip will be on bottom-left corner
        /// </summary>
        BottomLeft,

        /// <summary>
        /// Tip will be on bottom-right corner
        /// </summary>
        BottomRight,

        /// <summary>
        /// Tip will be on left side
        /// </summary>
        Left,

        /// <summary>
        /// Tip will be on right side
        /// </summary>
        Right
    }
}
