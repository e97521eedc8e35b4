// Stand-in for the editing engine's MediaTypes: the kind of a media asset.

namespace SelleVan.AssetsManager
{
    /// <summary>
    /// The library's kinds are flags, as the editor tests them bitwise: video, picture, and audio (my music
    /// with seamless audio); the MEDIATYPE_ names, and the other names the editor gives a video, picture,
    /// audio or title part, are the same kinds. The other kinds count on from 0x100.
    /// </summary>
    public enum MediaTypes
    {
        None = 0,
        Video = 0x01,
        Picture = 0x02,
        MyMusic = 0x04,
        MEDIATYPE_SEAMLESSAUDIO = 0x10,
        Audio = MyMusic | MEDIATYPE_SEAMLESSAUDIO,
        MEDIATYPE_VIDEO = Video,
        MEDIATYPE_AUDIO = Audio,
        MEDIATYPE_PICTURE = Picture,
        MediaTypeVideo = Video,
        _Video = Video,
        Videos = Video,
        MediaTypePhoto = Picture,
        Image = Picture,
        IMAGE = Picture,
        Pictures = Picture,
        Audios = Audio,
        MediaTypeVisualEffect = 0x100,
        MediaTypeDTTransition = 0x104,
        Unknown = 0x105,
        Text = 0x107,
        Title = 0x108,
        MediaTypeTitle = Title,
        TITLE = Title,
        Caption = 0x109,
        Transition = 0x10A,
        VideoEffect = 0x10B,
        AudioEffect = 0x10C,
        VideoTransition = 0x10D,
        CompositeItem = 0x10E,
        PlaceHolder = 0x10F,
        Scene = 0x110,
        MusicProfile = 0x114,
        PhotoSlideShow = 0x115,
        DTMF = 0x116,
        Q_A = 0x117,
        MENUBACKGROUNDIMAGE = 0x11B,
        PHOTOMONTAGE = 0x11C,
        DVD_VIDEO = 0x11D,
        DVD_SLIDESHOW = 0x11E,
    }
}
