/*
 * Bit flags passed to IMediaItem.SourceUpdated. ThumbnailAlreadyGenerated | MediaContentChanged
 * gives 0x5, and None sets no option.
 */
using System;
#pragma warning disable 1591


namespace Ellemex.Framework.SmmContracts.MediaLibrary
{
    [Flags]
    public enum SourceUpdatedOptions
    {
        None = 0x00000000,
        ThumbnailAlreadyGenerated = 0x00000001,
        ThumbnailExtractionInProcess = 0x00000002,
        MediaContentChanged = 0x00000004,
    }
}
