/*
 * Routes named notifications from notifiers to registered observer callbacks, keyed first by
 * notification name and then by notifier id, with an empty string in either key acting as a
 * wildcard. Observers and notifiers are held through weak references, and a callback bound to the
 * observer itself is held weakly too. Post gathers the matching buckets and, for each observation,
 * either dispatches at once or enqueues the notification for a background thread that drains the
 * queue. Both routes end in BeginInvoke on the dispatcher of the thread that created the center.
 * syncRoot guards the observation table and the posting thread, while the queue locks on itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using System.Threading;
using System.Reflection;

namespace MITETOR.Utils.Client.NotificationCenter
{
    /// <summary>
    /// Every observer callback receives the notification name, the notifier that posted it, and the
    /// posted data dictionary. The dictionary is passed through as given and may be null.
    /// </summary>
    public delegate void NotificationCallback(string notificationName, INotifier notifier, IDictionary<string, object> data);

    // This notification center observes through weak references, so neither observers nor notifiers are kept alive by it.
    // Futhermore, objects may supply only thre notification name or may also provide a notifier id when starting the observation.
    // When the notification is posted, hence, all observations with exactly the same notification and notifier id combination are
    // updated with the notification. Futhermore, all observations with the same notification name, all observations with the same
    // notifier and totally managed observations are also updated.
    // By default, this notification center schedules notifications to be send only after the running method has returned.
    // The notifications are posted also in the order that they are queued at the notification center.
    // In order to change this behaviour, callers may pass true to the instantPost parameter of Post method.
    // By passing true to the instantPost parameter of the Post method, the notification will be send immediately.
    public class NotificationCenter : INotificationCenter
    {
        // static notification center
        private static INotificationCenter _globalNotificationCenter;
        /// <summary>
        /// The global center is created lazily by whichever thread touches it first. That thread's
        /// dispatcher then receives every callback for the global center, so first access belongs
        /// on the UI thread.
        /// </summary>
        public static INotificationCenter GlobalNotificationCenter
        {
            get
            {
                // we are using double-checked lock pattern
                if(null == _globalNotificationCenter)
                {
                    lock (globalCenterLock)
                    {
                        if(null == _globalNotificationCenter)
                        {
                            _globalNotificationCenter = new NotificationCenter();
                        }
                    }
                }
                return _globalNotificationCenter;
            }
        }

        public static INotificationCenter NullNotificationCenter
        {
            get
            {
                // A new instance is returned on each access, so null centers should be recognised
                // through IsNull rather than by reference.
                return new NullNotificationCenter();
            }
        }

        public static void SafeSet(ref INotificationCenter target, INotificationCenter value)
        {
            // Whatever is passed in, target ends up non-null.
            target = SafeGet(value);
        }

        public static INotificationCenter SafeGet(INotificationCenter value)
        {
            if (null == value) { return NullNotificationCenter; }
            return value; 
        }

        // notification
        private class Notification
        {
            private string _name;
            /// <summary>
            /// Held weakly so that a queued notification does not keep its notifier alive. If the
            /// notifier is collected before delivery, ExecuteCallback drops the notification.
            /// </summary>
            private WeakReference _weakNotifier = new WeakReference(null);
            private IDictionary<string, object> _data;
            /// <summary>
            /// Holds a reference to the observation stored in the table, and the callback is
            /// resolved from it only at delivery time. A notification already queued therefore
            /// still fires after StopObserving removes that observation from its list.
            /// </summary>
            private Observation _observation;

            public string Name
            {
                get
                {
                    return _name;
                }
                private set
                {
                    _name = value;
                }
            }
            public INotifier Notifier
            {
                get
                {
                    // Returns null once the notifier has been collected.
                    return _weakNotifier.IsAlive ? _weakNotifier.Target as INotifier : null;
                }
                set
                {
                    _weakNotifier = new WeakReference(value);
                }
            }
            public IObserver Observer
            {
                get
                {
                    return _observation.Observer;
                }
                private set
                {
                    _observation.Observer = value;
                }
            }
            public IDictionary<string, object> Data
            {
                get
                {
                    return _data;
                }
                private set
                {
                    _data = value;
                }
            }
            public NotificationCallback Callback
            {
                get
                {
                    return _observation.Callback;
                }
                private set
                {
                    _observation.Callback = value;
                }
            }

            public Notification(INotifier notifier, string name, IDictionary<string, object> data, Observation observation)
            {
                // Repeats Post's notifier check and rejects a missing observation.
                NotificationCenter.ValidateNotifier(notifier);
                if (null == observation) throw new ArgumentNullException("observation");

                Notifier = notifier;
                Name = name;
                Data = data;

                _observation = observation;
            }

            public void ExecuteCallback()
            {
                // Nothing is delivered if the notifier was collected, or if an observer-bound
                // callback target was collected, before the dispatcher ran this. The observer
                // itself is not consulted, so a strongly held callback still runs after its
                // observer is gone.
                if (null == Notifier) return;
                // Read once into a local because the getter may build a new delegate from the weak
                // target on every access.
                NotificationCallback callback = _observation.Callback;
                if (null == callback) return;
                callback(Name, Notifier, Data);
            }
        }

        // observation
        private class Observation
        {
            private WeakReference _weakObserver = new WeakReference(null); // weak reference to observer
            /// <summary>
            /// Strong reference used for callbacks not bound to the observer instance; such a
            /// delegate keeps its own target alive.
            /// </summary>
            private NotificationCallback _callback;
            // A callback bound to the observer itself is held weakly through its method and target.
            private MethodInfo _callbackMethod;
            private WeakReference _weakCallbackTarget;

            public IObserver Observer
            {
                get
                {
                    return _weakObserver.IsAlive ? _weakObserver.Target as IObserver : null;
                }
                set
                {
                    _weakObserver = new WeakReference(value);
                }
            }
            public NotificationCallback Callback
            {
                get
                {
                    // When a weak target is recorded, each read builds a fresh delegate from the
                    // stored method, or returns null once the target has been collected. Otherwise
                    // the strongly held callback is returned.
                    if (null != _weakCallbackTarget)
                    {
                        object target = _weakCallbackTarget.Target;
                        return null == target ? null : (NotificationCallback)Delegate.CreateDelegate(typeof(NotificationCallback), target, _callbackMethod);
                    }
                    return _callback;
                }
                set
                {
                    // Weak storage is chosen only for a single-method delegate whose target is
                    // this very observer instance. For example, observer.OnChanged is stored
                    // weakly, while a static method, a delegate bound to another object, or a
                    // multicast delegate is kept strongly.
                    if (null != value && null != value.Target && ReferenceEquals(value.Target, Observer) && 1 == value.GetInvocationList().Length)
                    {
                        _callback = null;
                        _callbackMethod = value.Method;
                        _weakCallbackTarget = new WeakReference(value.Target);
                    }
                    else
                    {
                        _callback = value;
                        _callbackMethod = null;
                        _weakCallbackTarget = null;
                    }
                }
            }

            public Observation(IObserver observer, NotificationCallback callback)
            {
                ValidateObserver(observer);
                if (null == callback) throw new ArgumentNullException("callback", "A valid callback should be provided");

                // Observer is assigned first because the Callback setter compares the delegate's
                // target against it.
                Observer = observer;
                Callback = callback;
            }

            public override bool Equals(object obj)
            {
                // Two observations are equal when both observers are still alive, they share an
                // ObserverId, and their callbacks are equal delegates, meaning the same method on
                // the same target. An observation whose observer has been collected equals
                // nothing, not even itself.
                if (null == obj) return false;
                Observation target = obj as Observation;
                if (null == target) return false;
                IObserver observer = Observer;
                IObserver targetObserver = target.Observer;
                if (null == observer || null == targetObserver) return false;
                return target.Callback == Callback && observer.ObserverId == targetObserver.ObserverId;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// Guards ObservedNotifications and PostingThread. The notification queue uses its own
        /// lock.
        /// </summary>
        private object syncRoot = new object();

        public NotificationCenter()
        {
            NotificationQueue = new Queue<Notification>();
            ObservedNotifications = new Dictionary<string, Dictionary<string, List<Observation>>>();
            // Callbacks from this center are delivered on the dispatcher of the constructing
            // thread.
            MainThread = Dispatcher.CurrentDispatcher;
        }

        // Properties
        private Dispatcher MainThread
        {
            get
            {
                return _mainThread;
            }
            set
            {
                _mainThread = value;
            }
        }
        private Queue<Notification> NotificationQueue
        {
            get
            {
                return _notificationQueue;
            }
            set
            {
                _notificationQueue = value;
            }
        }
        private Dictionary<string, Dictionary<string, List<Observation>>> ObservedNotifications
        {
            get
            {
                return _observedNotifications;
            }
            set
            {
                _observedNotifications = value;
            }
        }
        private Thread PostingThread
        {
            get
            {
                return _postingThread;
            }
            set
            {
                _postingThread = value;
            }
        }

        // impl. INotificationCenter
        public void Observe(IObserver observer, string notificationName, string notifierId, NotificationCallback callback)
        {
            ValidateObserver(observer);
            // Checked before taking the lock, so a bad call does not leave an empty bucket behind.
            if (null == callback) throw new ArgumentNullException("callback", "A valid callback should be provided");

            lock (syncRoot)
            {
                // FindObservations creates missing buckets and returns the live list. Callers
                // therefore mutate it in place and must hold syncRoot.
                List<Observation> observations = FindObservations(notificationName, notifierId);

                Observation newObservation = new Observation(observer, callback);

                // Contains uses Observation.Equals, so registering the same ObserverId and
                // callback twice under the same name and notifier id is ignored. The same pair
                // under a different key is a separate observation.
                if (observations.Contains(newObservation))
                    return;

                observations.Add(newObservation);
            }
        }
        public void StopObserving(IObserver observer, string notificationName, string notifierId)
        {
            ValidateObserver(observer);

            lock (syncRoot)
            {
                // Looking up a key that was never observed creates an empty bucket for it.
                List<Observation> observations = FindObservations(notificationName, notifierId);
                // Matches the live observer by reference rather than by ObserverId. Entries whose
                // observer has already been collected are left in place.
                List<Observation> ocurrences = observations.FindAll(item => (null != item.Observer && item.Observer == observer));
                // Removal goes through Contains and therefore Equals. Any other entry with the
                // same ObserverId and an equal callback whose observer is still alive is removed
                // too.
                observations.RemoveAll(item => ocurrences.Contains(item));
            }
        }
        public void StopObserving(IObserver observer)
        {
            ValidateObserver(observer);

            lock (syncRoot)
            {
                // Lists are modified in place, which is allowed because only the dictionaries' key
                // collections are being enumerated.
                foreach (string notificationName in ObservedNotifications.Keys)
                {
                    foreach (string notifierId in ObservedNotifications[notificationName].Keys)
                    {
                        ObservedNotifications[notificationName][notifierId].RemoveAll(
                            delegate(Observation item)
                            {
                                return (null != item.Observer && item.Observer == observer);
                            }
                            );
                    }
                }
            }
        }
        public void Post(INotifier notifier, string notificationName, IDictionary<string, object> data, bool instantPost)
        {
            ValidateNotifier(notifier);

            lock (syncRoot)
            {
                // Gathers four buckets: exact name and notifier id, this name from any notifier,
                // any name from this notifier, and the full wildcard. An observer registered in
                // several matching buckets is notified once per bucket. For example, posting with
                // a null or empty name makes the first two lookups equal the last two, so every
                // matching observer is called twice.
                List<Observation> observations = new List<Observation>();

                observations.AddRange(FindObservations(notificationName, notifier.NotifierId));
                observations.AddRange(FindObservations(notificationName, string.Empty));
                observations.AddRange(FindObservations(string.Empty, notifier.NotifierId));
                observations.AddRange(FindObservations(string.Empty, string.Empty));

                foreach (Observation observation in observations)
                {
                    Notification notification = new Notification(notifier, notificationName, data, observation);
                    // Even with instantPost, the callback is queued on the dispatcher through
                    // BeginInvoke, so it runs later on the main thread rather than inside Post.
                    // The flag only bypasses the background queue and its thread.
                    if (instantPost)
                    {
                        SendNotification(notification);
                    }
                    else
                    {
                        PlaceNotificationInQueue(notification);
                    }
                }
            }
        }
        public void Post(INotifier notifier, string notificationName, IDictionary<string, object> data)
        {
            Post(notifier, notificationName, data, false);
        }
        public bool IsNull()
        {
            return false;
        }

        // private methods
        private void SendNotification(Notification notification)
        {
            // BeginInvoke returns immediately. ExecuteCallback runs later on MainThread at Normal
            // priority, in order with other work queued there.
            if (null != notification) MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(notification.ExecuteCallback));
        }
        /// <summary>
        /// Post calls this while holding syncRoot, and StartPostingThread takes syncRoot again. Monitor locks
        /// are reentrant, so the same thread does not block itself.
        /// </summary>
        private void PlaceNotificationInQueue(Notification notification)
        {
            // Post reaches here holding syncRoot. While a drainer holds the queue lock, this
            // Enqueue waits for the drain to finish, and the drainer never needs syncRoot, so the
            // wait ends.
            lock (NotificationQueue)
            {
                NotificationQueue.Enqueue(notification);
            }
            StartPostingThread();
        }
        private void StartPostingThread()
        {
            lock (syncRoot)
            {
                // Only a thread whose state is exactly Running is reused. Any other state,
                // including blocked waiting on the queue lock, starts another thread, and those
                // threads take turns draining the queue under its lock.
                if (null != PostingThread && PostingThread.ThreadState == ThreadState.Running)
                    return;

                PostingThread = new Thread(new ThreadStart(ProcessQueuedNotifications));
                PostingThread.Start();
            }
        }
        private void ProcessQueuedNotifications()
        {
            // The queue lock is held for the whole drain, so items reach the dispatcher in enqueue
            // order.
            lock (NotificationQueue)
            {
                while (0 != NotificationQueue.Count)
                {
                    Notification notification = NotificationQueue.Dequeue();

                    SendNotification(notification);
                }
            }
        }
        private List<Observation> FindObservations(string notificationName, string notifierId)
        {
            // Null and empty both map to the empty-string wildcard key. For example, Observe with
            // a null name and null notifier id lands in the same bucket as Observe with two empty
            // strings.
            string notificationKey = string.IsNullOrEmpty(notificationName) ? string.Empty : notificationName;
            string notifierKey = string.IsNullOrEmpty(notifierId) ? string.Empty : notifierId;
            // Missing outer and inner entries are created, so every lookup, including those from
            // Post and StopObserving, leaves a bucket behind. The list returned is always the
            // stored one.
            if (!ObservedNotifications.ContainsKey(notificationKey))
            {
                Dictionary<string, List<Observation>> notifierDic = new Dictionary<string, List<Observation>>();
                notifierDic[notifierKey] = new List<Observation>();
                ObservedNotifications[notificationKey] = notifierDic;
            }

            if (!ObservedNotifications[notificationKey].ContainsKey(notifierKey))
            {
                ObservedNotifications[notificationKey][notifierKey] = new List<Observation>();
            }

            return ObservedNotifications[notificationKey][notifierKey];
        }

        private static void ValidateObserver(IObserver observer)
        {
            if (null == observer) throw new ArgumentNullException("observer", "A valid IObserver should be passed in.");
            // ObserverId must be non-empty because Observation.Equals and duplicate detection
            // compare observers by it.
            if (string.IsNullOrEmpty(observer.ObserverId)) throw new ArgumentException("observer", "The IObserver should have a not null, not empty string.");
        }
        private static void ValidateNotifier(INotifier notifier)
        {
            if (null == notifier) throw new ArgumentNullException("notifier", "A valid INotifier should be passed in.");
            // NotifierId must be non-empty because Post uses it as the notifier key, where an
            // empty value would mean the wildcard bucket.
            if (string.IsNullOrEmpty(notifier.NotifierId)) throw new ArgumentException("notifier", "The INotifier should have a not null, not empty string.");
        }

        // Field members
        // objects that are being observed by this NotificationCenter.
        private Dictionary<string, Dictionary<string, List<Observation>>> _observedNotifications;
        // Notifications that have been queued, when there is no notifications currently being sent
        private Queue<Notification> _notificationQueue;
        // Thread that sends the posted notifications
        private Thread _postingThread;
        // Main Thread where notifications must be sent
        private Dispatcher _mainThread;

        // static semaphore
        private static object globalCenterLock = new object();
    }
}
