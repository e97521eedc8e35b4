/*
 * Exposes a director-managed window through a COM-visible dialog interface that may be called from
 * any thread. Each operation is marshalled to MainDispatcher, or to the dispatcher of the thread
 * that built this object when MainDispatcher is null. The caller then waits in a nested dispatcher
 * frame until the operation has run. Show and ShowDialog delegate to the subclass's DoShowDialog.
 * Hide, Activate and Close forward to the director, and Hide and Close are serialised on
 * objDirectorLock.
 */
namespace MITETOR.Utils.Client.Abstract
{
    using System;
    using MITETOR.Utils.Client.Interface;
    using System.Windows;
    using System.Windows.Threading;

    public abstract class BaseWPFDialog<TDirector> : IWPFDialog
        where TDirector : IViewDirector
    {
        /// <summary>
        /// Taken around the director call in Hide and Close. Activate calls the director without
        /// it.
        /// </summary>
        protected object objDirectorLock = new object();

        protected abstract void DoShowDialog(bool isModal);

        // Properties members
        protected TDirector Director
        {
            get;
            set;
        }
        protected Dispatcher ConstructionDispatcher
        {
            get;
            set;
        }

        public BaseWPFDialog(TDirector director)
        {
            Director = director;
            // Captures the creating thread's dispatcher as the fallback target for marshalled
            // calls.
            ConstructionDispatcher = Dispatcher.CurrentDispatcher;
        }

        // IWPFDialog members
        public virtual Window Owner
        {
            get;
            set;
        }
        public virtual Dispatcher MainDispatcher
        {
            get;
            set;
        }
        public virtual void Hide()
        {
            if (null == Director) return;

            PerformInMainThread(
                delegate()
                {
                    lock (objDirectorLock)
                    {
                        if (null != Director) Director.HideView();
                    }
                },
                true
                );
        }
        public virtual bool Activate()
        {
            if (null == Director) return false;

            // Captured by the delegate. Because the call waits for the delegate to run, the value
            // returned is ActivateView's answer.
            bool wasActivated = true;
            PerformInMainThread(
                delegate()
                {
                    wasActivated = Director.ActivateView();
                },
                true
                );

            return wasActivated;
        }
        public virtual void Close()
        {
            if (null == Director) return;
            PerformInMainThread(
                delegate()
                {
                    lock (objDirectorLock)
                    {
                        if (null != Director) Director.CloseView();
                    }
                },
                true
                );
        }
        public virtual void Show()
        {
            PerformInMainThread(
                delegate()
                {
                    DoShowDialog(false);
                },
                true
                );
        }
        public virtual void ShowDialog()
        {
            PerformInMainThread(
                delegate()
                {
                    DoShowDialog(true);
                },
                true
                );
        }

        // thread helpers
        protected virtual void PerformInMainThread(Action actionToPerform, bool waitForAction)
        {
            DispatcherFrame frame = new DispatcherFrame();

            // MainDispatcher, when set, takes precedence over the dispatcher captured at
            // construction.
            Dispatcher dispatcher = null != MainDispatcher ? MainDispatcher : ConstructionDispatcher;

            dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        if (null != actionToPerform) actionToPerform();
                        // Clearing Continue ends the PushFrame loop below once the action has run.
                        frame.Continue = false;
                    }
                )
            );

            // PushFrame pumps the calling thread's dispatcher until the action completes, so the
            // caller waits without stalling its own message loop. If the target is the caller's
            // own dispatcher, the queued action runs inside this nested frame. With waitForAction
            // false, the call returns as soon as the action is queued.
            if (waitForAction) Dispatcher.PushFrame(frame);
        }

        protected virtual void PerformInConstructionThread(Action actionToPerform, bool waitForAction)
        {
            DispatcherFrame frame = new DispatcherFrame();

            // Uses the same waiting scheme as PerformInMainThread but always targets the
            // dispatcher captured at construction, ignoring MainDispatcher.
            ConstructionDispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(
                    delegate
                    {
                        if (null != actionToPerform) actionToPerform();
                        frame.Continue = false;
                    }
                )
            );

            if (waitForAction) Dispatcher.PushFrame(frame);
        }
    }
}
