namespace MITETOR.Utils.Client.NotificationCenter.Interfaces
{
    using System.Collections.Generic;

    // Best practices note
    // When building an object model using the Model-View-Controller pattern, 
    // the object that postss a notification (the notifier) is typically the 
    // model and the object that is observing the notification (the observer) is typically the view.
    //
    // Whenever the model makes a state change, the model posts a notification to let the view know that data has changed.
    // In turn, 
    // the view observes notifications from the model, 
    // and updates itself when it is notified that the model has changed.
    // This way, the view can remain independent from the model.
    //
    // General interface rules:
    //  - INotificationCenter accepts any kind of object, i.e. data types.
    //  - It is possible for an application to use multiple notification centers. For example, lets say you need to pass a notification center
    //    object to another object, just pass it as a parameter, e.g. 
    //      void DoSomething(INotificationCenter notificationCenter, srting notificationName, ...)
    //  - To obtain a global notification center use
    //      INotificationCenter notificationCenter = NotificationCenter.GlobalNotificationCenter;
    //  - also, 
    //      NotificationCenter.NullNotificationCenter
    //      NotificationCenter.SafeGet(passedNotificationCenter);
    //      NotificationCenter.SafeSet(ref currentNotificationCenter, passedNotificationCenter);
    //    all handles cases where the notification center is null. They provide a NullNotificationCenter---an instance in which no notification is 
    //    ever added or posted.
    //  - All notofications are processed on the main thread. If background threads post notifications, the observers would ordinarily do their work on a background thread.
    //    To prevent this from happening, the interface manages queuing on the main thread.
    //
    // Implementation details:
    //  - There may be multiple observers for any given combination of notifier and notification name. 
    //  - Typically, implementations dont transfer ownership of the object passed in unless they specifically say other.
    public interface INotificationCenter : INullObject
    {
        /// <summary>
        /// A null or empty notificationName or notifierId registers a wildcard matching any name or
        /// any notifier. Repeating the same observer and callback for one pair has no effect in
        /// NotificationCenter.
        /// </summary>
        void Observe(
            IObserver observer, 
            string notificationName, 
            string notifierId, 
            NotificationCallback callback
            );
        void StopObserving(
            IObserver observer, 
            string notificationName, 
            string notifierId
            );
        /// <summary>
        /// Removes the observer from every name and notifier registration.
        /// </summary>
        void StopObserving(IObserver observer);

        /// <summary>
        /// A true instantPost skips the queue, but in NotificationCenter the callback still runs
        /// asynchronously on the UI dispatcher.
        /// </summary>
        void Post(
            INotifier notifier, 
            string notificationName, 
            IDictionary<string, object> data,
            bool instantPost
            );
        void Post(
            INotifier notifier, 
            string notificationName, 
            IDictionary<string, object> data
            );
    }
}
