using System;
using System.Diagnostics.CodeAnalysis;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    /// <summary>
    /// Common base for media and playlist items, giving only the URI and the kind of media.
    /// </summary>
    public interface IMediaItemBase
    {
        /// <summary>
        ///   returns the display URI of the media item
        /// </summary>
        Uri Uri { get; }

        /// <summary>
        ///   returns the type of the media item (e.g. picture, music),
        /// </summary>
        MediaKind MediaKind { get; }
    }
}
