namespace SelleVan.EditingUI
{
    /// <summary>
    /// Icon shown with a speech service message.
    /// </summary>
    public enum SpeechMessageIcon
    {
        /// <summary>
        /// Warning icon
        /// </summary>
        Warning,
        /// <summary>
        /// Error icon
        /// </summary>
        Error
    }
}
