using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using SelleVan.Common;

namespace SelleVan.Common
{
    /// <summary>
    /// Entry points into AMC.dll and ExpressUI.dll. Each library is loaded on the first call into
    /// it, so a missing DLL surfaces as DllNotFoundException at that call, not at startup.
    /// </summary>
    public static class AMCMethods
    {
        /// <summary>
        /// Settable from outside; nothing in this class assigns or reads it.
        /// </summary>
        public static IExpressFunctions ExpressFunc { get; set; }
        
        [DllImport("AMC.dll")]
        public static extern bool AMCInit();

        [DllImport("AMC.dll")]
        public static extern void AMCUnInit();

        /// <summary>
        /// Unicode marshaling passes the text as UTF-16. Internal, so only this assembly traces
        /// through it directly.
        /// </summary>
        [DllImport("AMC.dll", CharSet = CharSet.Unicode)]
        internal extern static void Trace(string str);
        
        [DllImport("ExpressUI.dll")]
        public static extern bool MessageHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("ExpressUI.dll")]
        public static extern int PageHandler(AMCPageCmdId cmd, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Kept private under another name so the public DialogHandler wrapper can run its own step
        /// first while the native export keeps its name.
        /// </summary>
        [DllImport("ExpressUI.dll", EntryPoint = "DialogHandler")]
        private extern static bool dialogHandler(AMCDialogId cmd, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Every native dialog opened through here first tells subscribers to close modeless
        /// dialogs. Publishing comes before the native call, so publisher-thread subscribers finish
        /// closing before the dialog appears.
        /// </summary>
        public static bool DialogHandler(AMCDialogId cmd, IntPtr wParam, IntPtr lParam)
        {
            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
            return dialogHandler(cmd, wParam, lParam);
        }

        [DllImport("ExpressUI.dll")]
        public static extern bool CommandHandler(AMCCommandId cmd, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The core's bridge table (std's IExpressInterface), which stays the core's; App hands it
        /// to ExpressProxy as ExpressFunc.
        /// </summary>
        [DllImport("ExpressUI.dll")]
        public static extern IntPtr GetExpressInterface();

        [DllImport("ExpressUI.dll")]
        public static extern void GetExportHWAOption();

        [DllImport("ExpressUI.dll")]
        public static extern bool GetEditingTitle(out IntPtr info);

        // Hardware decoding and AI super-resolution calls of the editor's settings dialog (001 ApplicationSettingDlg).

        /// <summary>
        /// Bit set of AMCHwDecoding: the graphics vendors whose decoder the core can use.
        /// </summary>
        [DllImport("ExpressUI.dll")]
        public static extern long GetPartHWDecodingOption();

        [DllImport("ExpressUI.dll")]
        public static extern bool CheckAIOptimizeAvaiable();

        /// <summary>
        /// The name of the graphics device the AI model runs on, as a BSTR.
        /// </summary>
        [DllImport("ExpressUI.dll")]
        public static extern IntPtr GetAIGraphicsDevice();

        [DllImport("ExpressUI.dll")]
        public static extern int GetOptimized();

        [DllImport("ExpressUI.dll")]
        public static extern int CheckAISRNeedUpdated();

        [DllImport("ExpressUI.dll")]
        public static extern void DownloadAISR();

        [DllImport("ExpressUI.dll")]
        public static extern void SendFeedback();
    }

    /// <summary>
    /// Typed publish/subscribe event. Each subscription chooses where its callback runs: the
    /// publishing thread, a background thread, or the UI dispatcher.
    /// </summary>
    public class CompositeWpfEvent<TPayload> : EventBase
    {
        /// <summary>
        /// With no WPF Application, this falls back to the dispatcher of the calling thread, which
        /// is created for that thread if it has none. The dispatcher is taken when subscribing, not
        /// when publishing.
        /// </summary>
        protected virtual Dispatcher UIDispatcher
        {
            get
            {
                if (Application.Current != null)
                {
                    return Application.Current.Dispatcher;
                }

                return Dispatcher.CurrentDispatcher;
            }
        }

        /// <overloads>Adds a subscriber for this event using a specific thread option.</overloads>
        /// <summary>
        /// Adds a subscriber using the <see cref="ThreadOption.PublisherThread"/>.
        /// </summary>
        /// <param name="action">Action to invoke when the <see cref="EventBase.Publish"/> method is called.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Adds a subscriber.
        /// </summary>
        /// <param name="action">Action to invoke when the <see cref="EventBase.Publish"/> method is called.</param>
        /// <param name="threadOption">Indicates on which thread to receive the delegate callback.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false);
        }

        /// <overloads>Adds a subscriber for this event.</overloads>
        /// <summary>
        /// Adds a subscriber using the <see cref="ThreadOption.PublisherThread"/>.
        /// </summary>
        /// <param name="action">Action to invoke when the <see cref="EventBase.Publish"/> method is called.</param>
        /// <param name="keepSubscriberReferenceAlive">
        /// When using an <see cref="System.Threading.SynchronizationContext"/> or when specifying a filter predicate, EventAggregator stores a reference to the supplied target.
        /// If <see langkeyword="true" />, that reference will be a strong reference. If <see langkeyword="false" />, the reference will be a <see cref="System.WeakReference"/>.
        /// </param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Adds a subscriber.
        /// </summary>
        /// <param name="action">Action to invoke when the <see cref="EventBase.Publish"/> method is called.</param>
        /// <param name="threadOption">Indicates on which thread to receive the delegate callback.</param>
        /// <param name="keepSubscriberReferenceAlive">
        /// When using an <see cref="System.Threading.SynchronizationContext"/> or when specifying a filter predicate, EventAggregator stores a reference to the supplied target.
        /// If <see langkeyword="true" />, that reference will be a strong reference. If <see langkeyword="false" />, the reference will be a <see cref="System.WeakReference"/>.
        /// </param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            // by default, new subscriptions should not be filtered, so we create a delegate that always returns true.
            return this.Subscribe(action, threadOption, keepSubscriberReferenceAlive, delegate(TPayload param) { return true; });
        }

        /// <summary>
        /// Adds a subscriber.
        /// </summary>
        /// <param name="action">Action to invoke when the <see cref="EventBase.Publish"/> method is called.</param>
        /// <param name="threadOption">Indicates on which thread to receive the delegate callback.</param>
        /// <param name="keepSubscriberReferenceAlive">
        /// When using an <see cref="System.Threading.SynchronizationContext"/> or when specifying a filter predicate, EventAggregator stores a reference to the supplied target.
        /// If <see langkeyword="true" />, that reference will be a strong reference. If <see langkeyword="false" />, the reference will be a <see cref="System.WeakReference"/>.
        /// </param>
        /// <param name="filter">Filter to evaluate to determine if the subscriber should receive the event.</param>
        /// <returns>A <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            // Action and filter share one keep-alive setting, so both are held strongly or both
            // are held weakly.
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            IEventSubscription subscription;

            switch (threadOption)
            {
                // Invoke on publisher thread
                case ThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
                // Invoke on background thread
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                // Invoke on UI thread.
                case ThreadOption.UIThread:
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, this.UIDispatcher);
                    break;
                // Any other ThreadOption value runs on the publishing thread.
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;                      
            }            

            return base.InternalSubscribe(subscription);
        }

        /// <summary>
        /// Publishes the event.
        /// </summary>
        /// <param name="payload">Message to pass to the subscribers.</param>
        public virtual void Publish(TPayload payload)
        {
            base.InternalPublish(payload);
        }

        /// <summary>
        /// Removes the first subscriber matching the <see cref="EventBase"/>.
        /// </summary>
        /// <param name="subscriber">
        /// The <see cref="Action{TPayload}"/> used when subscribing to the event.
        /// </param>
        /// <remarks>
        /// This method will remove the first <see cref="Action{TPayload}"/> that matches the <paramref name="subscriber"/>.
        /// </remarks>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // Delegate equality compares both method and target, so pass the same delegate or
            // method group that was subscribed. Only the first match is removed, so a handler
            // subscribed twice stays subscribed once.
            lock (Subscriptions)
            {
                IEventSubscription eventSubscription = null;
                foreach (var current in Subscriptions)
                {
                    if ((current as EventSubscription<TPayload>).Action == subscriber)
                    {
                        eventSubscription = current;
                        break;
                    }
                }
                if (eventSubscription != null) Subscriptions.Remove(eventSubscription);
            }
        }
        /// <summary>
        /// Reports whether any subscription holds this exact delegate. The whole list is scanned
        /// under the same lock Unsubscribe takes.
        /// </summary>
        public virtual bool Contains(Action<TPayload> subscriber)
        {
            IEventSubscription eventSubscription = null;
            lock (Subscriptions)
            {
                foreach (var current in Subscriptions)
                {
                    if ((current as EventSubscription<TPayload>).Action == subscriber)
                    {
                        eventSubscription = current;
                    }
                }
                
            }
            return eventSubscription != null;
        }
    }

    /// <summary>
    /// Published with EventArgs.Empty by DialogHandler just before a native dialog opens.
    /// </summary>
    public class NotifyCloseModelessDialogEvent : CompositeWpfEvent<EventArgs>
    {
    }

    public class NotifySwitchPageEvent : CompositeWpfEvent<NotifySwitchPageEventArgs>
    {

    }

    /// <summary>
    /// Carries the page numbers before and after a page switch.
    /// </summary>
    public class NotifySwitchPageEventArgs : EventArgs
    {
        public int OldPage;
        public int NewPage;
        public NotifySwitchPageEventArgs(int oldPage, int newPage)
        {
            OldPage = oldPage;
            NewPage = newPage;
        }
    }
}
