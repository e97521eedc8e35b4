// Stand-in for the movie model's ItemAction: what was done to an item (selected, shown in a preview, ...).

namespace SelleVan.Movie.Interface
{
    public enum ItemAction
    {
        CloseLeftPreview,
        ClosePreview,
        CloseRightPreview,
        CloseTimelinePreview,
        EnterPip,
        Hide,
        ItemActionOpenProperty,
        ItemSelected,
        None,
        OpenLeftPreview,
        OpenPreview,
        OpenPreviewTwin,
        OpenRightPreview,
        OpenTimelinePreview,
        OpenTimelinePreviewTwin,
        Over,
        Select,
        ShowPropertyAction,
    }
}
