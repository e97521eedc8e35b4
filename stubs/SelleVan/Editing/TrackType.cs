// Stand-in for the editing engine's TrackType: the kind of a timeline track.

namespace SelleVan.Editing
{
    public enum TrackType
    {
        Video,
        Audio,
        Music,
        Subtitle,
        Title,
        Effect,
        VideoEffect,
        VideoOverlay,
        PiPTrack,
        Background,
        Digital,
        Visual,
        // The editor names a video or audio track's kind both ways.
        VideoTrack = Video,
        AudioTrack = Audio,
    }
}
