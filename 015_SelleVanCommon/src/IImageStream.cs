/*
 * An IMediaStream that also exposes read-only resolution, color depth, stream format and
 * orientation.
 */
using System.Windows;

namespace SelleVan.Common
{     
    public interface IImageStream : IMediaStream
    {
        VMDResolution Resolution { get; }

        VMDColorDepth ColorDepth { get; }

        VMDStreamFormat StreamFormat { get; }

        VMDOrientation Orientation { get; }
    }
}
