namespace SelleVan.EditingUI
{
    /// <summary>
    /// indicates how to add new track in a timeline
    /// </summary>
    public enum TrackViewModelType
    {
        #region members
        /// <summary>
        /// video track type.
        /// </summary>
        VideoTrack,

        /// <summary>
        /// audio track type.
        /// </summary>
        AudioTrack,

        /// <summary>
        /// effect track type.
        /// </summary>
        EffectTrack,

        /// <summary>
        /// subtitle track type.
        /// </summary>
        SubtitleTrack,
        
        #endregion
    }
}
