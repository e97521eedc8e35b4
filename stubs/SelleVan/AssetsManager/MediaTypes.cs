// Stand-in for the editing engine's MediaTypes: the kind of a media asset.

namespace SelleVan.AssetsManager
{
    /// <summary>
    /// The library's kinds are flags, as the editor tests them bitwise: video, picture, and audio (my music
    /// with seamless audio); the MEDIATYPE_ names are the same kinds. The other kinds count on from 0x100.
    /// </summary>
    public enum MediaTypes
    {
        None,
        MediaTypeVisualEffect = 0x100,
        MediaTypeVideo,
        MediaTypeTitle,
        MediaTypePhoto,
        MediaTypeDTTransition,
        Unknown,
        Video = 0x01,
        Audio = MyMusic | MEDIATYPE_SEAMLESSAUDIO,
        Picture = 0x02,
        Image = 0x106,
        Text,
        Title,
        Caption,
        Transition,
        VideoEffect,
        AudioEffect,
        VideoTransition,
        CompositeItem,
        PlaceHolder,
        Scene,
        Videos,
        Audios,
        Pictures,
        MyMusic = 0x04,
        MusicProfile = 0x114,
        PhotoSlideShow,
        DTMF,
        Q_A,
        _Video,
        IMAGE,
        TITLE,
        MENUBACKGROUNDIMAGE,
        PHOTOMONTAGE,
        DVD_VIDEO,
        DVD_SLIDESHOW,
        MEDIATYPE_VIDEO = Video,
        MEDIATYPE_AUDIO = Audio,
        MEDIATYPE_PICTURE = Picture,
        MEDIATYPE_SEAMLESSAUDIO = 0x10,
    }
}
