/*
 * Thumbnail display states for video frames and audio, with None as the default.
 */
using SelleVan.AssetsManager;

namespace SelleVan.EditingUI
{
    public enum ThumbNailStatus
    {
        None,
        Beginning,
        BeginningEnd,
        FilmStrip,
        AudioNothing,
        AudioWaveform,
        AudioEnvelope
    }
}
