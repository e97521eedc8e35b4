// Stand-in for the asset library's AssetType: the kind of a media or effect asset.

using System;

namespace SelleVan.Assets.Interface
{
    /// <summary>
    /// The callers combine kinds with | and test them with &amp; (the drop zone, the tracks' supported
    /// kinds, the drag checks), so each kind is a bit of its own; names of the same kind are aliases.
    /// </summary>
    [Flags]
    public enum AssetType : long
    {
        None = 0,
        Undefined = None,
        Unknown = None,

        // Media files.
        Video = 1L << 0,
        Image = 1L << 1,
        Audio = 1L << 2,
        VideoAsset = Video,
        Movie = Video,
        AVFile = Video,
        AudioVideo = Video,
        Picture = Image,
        Photo = Image,
        ImageAsset = Image,
        PhotoAsset = Image,
        Music = Audio,
        ASSET_TYPE_AUDIO = Audio,
        WaveAudio = Audio,
        WholeMusic = 1L << 3,
        Narration = 1L << 4,
        MusicTrack = 1L << 5,
        TransportStream = 1L << 6,
        Video3D = 1L << 7,
        TV = 1L << 8,
        PVVideo = 1L << 9,
        PVImageDir = 1L << 10,
        Clip = 1L << 11,
        VideoColorAsset = 1L << 12,
        Background = 1L << 13,
        SlideShow = 1L << 14,
        Slideshow = SlideShow,
        PhotoMontage = 1L << 15,
        CompositeAsset = 1L << 16,
        ItemContents = 1L << 17,

        // Effects and titles.
        Title = 1L << 18,
        Text = Title,
        Transition = 1L << 20,
        AudioTransition = 1L << 21,
        Filter = 1L << 22,
        FilterGroup = 1L << 23,
        VideoEffect = Filter,
        Asset_Effect_Video = VideoEffect,
        AudioEffect = 1L << 25,
        Asset_Effect_Audio = AudioEffect,
        EffectAsset = Filter,
        Overlay = 1L << 27,
        Graphic = 1L << 28,
        GraphicsItem = Graphic,
        NVArt = 1L << 29,
        OpeningClosingCreditsGenerator = 1L << 30,
        StaticAnchorPointEffect = 1L << 31,
        Subtitle = 1L << 32,
        Template = 1L << 33,
        TemplateImage = 1L << 34,
        TemplateVideo = 1L << 35,
        MasterItem = 1L << 36,
        Cloud = 1L << 37,

        // Discs and their menus.
        DVD = 1L << 38,
        DVDVideo = 1L << 39,
        DVDMenu = 1L << 40,
        DvdTitle = 1L << 41,
        BDVideo = 1L << 42,
        BDMenu = 1L << 43,
        MenuBackgroundImageFile = 1L << 44,
        PictureForMotionMenu = 1L << 45,
        StoryboardAudio = 1L << 46,
        StoryboardPicture = 1L << 47,
        DropZone = 1L << 48,

        // The container of a video file, which the drop zone reads.
        AviVideo = 1L << 49,
        WmvVideo = 1L << 50,
        Mpeg4Video = 1L << 51,

        // Drags of date-linked / date-unlinked library groups.
        DateLinked = 1L << 52,
        DateUnLinked = 1L << 53,
    }
}
