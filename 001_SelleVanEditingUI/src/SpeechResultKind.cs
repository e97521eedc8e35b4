namespace SelleVan.EditingUI
{
    /// <summary>
    /// Speech recognition outcomes; only Success carries no error, and Failed covers all other
    /// errors.
    /// </summary>
    public enum SpeechResultKind
    {
        /// <summary>
        /// There is no error
        /// </summary>
        Success,
        /// <summary>
        /// Canceled by user
        /// </summary>
        Canceled,
        /// <summary>
        /// There is no audio
        /// </summary>
        NoSpeech,
        /// <summary>
        /// Language determination failed
        /// </summary>
        LanguageDetectionFailed,
        /// <summary>
        /// Network problem
        /// </summary>
        Network,
        /// <summary>
        /// Server unavailable
        /// </summary>
        ServiceUnavailable,
        /// <summary>
        /// Authorization failed
        /// </summary>
        Unauthorized,
        /// <summary>
        /// The API is deprecated
        /// </summary>
        ApiDeprecated,
        /// <summary>
        /// Other error
        /// </summary>
        Failed,
        AudioExportFailed
    }
}
