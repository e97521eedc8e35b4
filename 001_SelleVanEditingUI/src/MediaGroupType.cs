/*
 * Media group categories, with None first as the default zero value.
 */
namespace SelleVan.EditingUI
{
    public enum MediaGroupType
    {
        None,
        Video,
        Picture,
        Audio,
        VideoEffect,
        AudioEffect,
        Text,
        Transition,
        ClipArt,
        Background
    }
}
