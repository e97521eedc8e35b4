/*
 * Names which kinds of track to add: video, audio, or both together.
 */
namespace SelleVan.EditingUI
{
    public enum AddTrackType
    {
        Video,
        Audio,
        VideoAudio
    }
}
