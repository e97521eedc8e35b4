using System;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Specifies the buttons that are displayed on a MessageBoxPopup.
    /// </summary>
    [Flags]
    public enum MessageBoxButtons
    {
        /// <summary>
        /// No buttons
        /// </summary>
        None = 0,

        /// <summary>
        /// The user clicks the Yes button.
        /// </summary>
        Yes = 1,

        /// <summary>
        /// The user clicks the No button.
        /// </summary>
        No = 2,

        /// <summary>
        /// The user clicks on the OK button.
        /// </summary>
        OK = 4,

        /// <summary>
        /// The user clicks on the Cancel button.
        /// </summary>
        Cancel = 8,

        /// <summary>
        /// User clicks on the Close button, "X" in the upper right.
        /// </summary>
        Close = 16,

        /// <summary>
        /// User clicks on Ignore button.
        /// </summary>
        Ignore = 32
    }

    /// <summary>
    /// Specifies the button layout
    /// </summary>
    public enum QueryButton
    {
        /// <summary>
        /// YesNo button layout
        /// </summary>
        YesNo,

        /// <summary>
        /// Close button layout
        /// </summary>
        Close,

        /// <summary>
        /// OkCancel button layout
        /// </summary>
        OkCancel
    }
}
