/*
 * Do-nothing notification center: observing, stopping and posting all return at once without
 * checking arguments, and IsNull reports true. Code holding an INotificationCenter can call it
 * without null checks; NotificationCenter.SafeGet supplies one when given null.
 */
namespace MITETOR.Utils.Client.NotificationCenter
{
    using System;
    using System.Collections.Generic;
    using MITETOR.Utils.Client.NotificationCenter.Interfaces;

    public class NullNotificationCenter : INotificationCenter
    {
        public void Observe(IObserver observer, string notificationName, string notifierId, NotificationCallback callback)
        {
            return;
        }
        public void StopObserving(IObserver observer, string notificationName, string notifierId)
        {
            return;
        }
        public void StopObserving(IObserver observer)
        {
            return;
        }
        public void Post(INotifier notifier, string notificationName, IDictionary<string, object> data, bool instantPost)
        {
            return;
        }
        public void Post(INotifier notifier, string notificationName, IDictionary<string, object> data)
        {
            return;
        }
        public bool IsNull()
        {
            return true;
        }
    }
}
