/*
 * Three enums for pre-trimming: how a cut applies, the place it happens, and the kind of media
 * trimmed.
 */
namespace SelleVan.EditingUI
{
    public enum PreTrimCutType
    {
        Unknown,
        Overwrite,
        Move
    }

    public enum PreTrimPlace
    {
        AssetManager,
        Timeline,
        Storyboard,
        EasyMode,
    }

    public enum PreTrimType
    {
        Picture,
        Audio,
        Video,
        Subtitle
    }
}
