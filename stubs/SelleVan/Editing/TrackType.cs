// Stand-in for the editing engine's TrackType: the kind of a timeline track.

namespace SelleVan.Editing
{
    public enum TrackType
    {
        Video,
        Audio,
        Subtitle,
        Title,
        Effect,
        VideoEffect,
        VideoOverlay,
        PiPTrack,
        Background,
        // The editor names a video or audio track's kind more than one way: the height change
        // and the height status test video tracks as Visual and Digital, audio ones as Music.
        VideoTrack = Video,
        Visual = Video,
        Digital = Video,
        AudioTrack = Audio,
        Music = Audio,
    }
}
