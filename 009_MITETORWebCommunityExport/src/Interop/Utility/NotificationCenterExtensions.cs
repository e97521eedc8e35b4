/*
 * Adds a shorthand to the notification center for posting a notification with no payload.
 */
using System.Collections.Generic;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;

namespace MITETOR.WebCommunity.Export.Interop.Utility
{
    public static class NotificationCenterExtensions
    {
        /// <summary>
        /// Posts a notification that carries no data.
        /// </summary>
        public static void Post(this INotificationCenter notificationCenter, INotifier notifier, string notificationName)
        {
            // Each call hands over a new empty dictionary rather than null, so observers always
            // receive a data dictionary.
            notificationCenter.Post(notifier, notificationName, new Dictionary<string, object>());
        }
    }
}
