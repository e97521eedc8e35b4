using System.Diagnostics.CodeAnalysis;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    /// <summary>
    ///   Possible media kind types in SmartSMM
    /// </summary>
    public enum MediaKind
    {
        /// <summary>
        ///   Unspecified
        /// </summary>
        Unspecified = 0,

        /// <summary>
        ///   Picture
        /// </summary>
        Picture = 1,

        /// <summary>
        ///   Video
        /// </summary>
        Video = 2,

        /// <summary>
        ///   Music
        /// </summary>
        Music = 3,

        /// <summary>
        ///   Video disc (not available for localdisc)
        /// </summary>
        Videodisc = 4,

        /// <summary>
        ///   Music disc (not available for localdisc)
        /// </summary>
        MusicDisc = 5,

        /// <summary>
        ///   Document
        /// </summary>
        Document = 6,

        /// <summary>
        ///   Playlist
        /// </summary>
        Playlist = 7
    }
}
