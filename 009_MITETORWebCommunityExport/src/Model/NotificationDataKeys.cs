/*
 * Key under which notification data carries the media item ids.
 */
namespace MITETOR.WebCommunity.Export.Model
{
    public static class NotificationDataKeys
    {
        public static readonly string MediaItemIDsKey = "MediaItemIDs";
    }
}
