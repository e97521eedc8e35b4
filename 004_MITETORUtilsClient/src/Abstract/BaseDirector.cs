/*
 * Builds a window from a view model on first request, shows it modal or modeless under an optional
 * owner, and tears it down on close. Subclasses supply the view model, the view built from it, and
 * the cleanup step. View is the only state: a null View means nothing is composed, and CloseView,
 * HideView and ActivateView then do nothing. CloseView clears View before running PerformCleanup
 * and raising ViewDidClose, so a later ComposeView can build a fresh window.
 */
namespace MITETOR.Utils.Client.Abstract
{
    using System;
    using MITETOR.Utils.Client.Interface;
    using System.Windows;

    public abstract class BaseDirector<TView, TViewModel> : IViewDirector
        where TView : IWindow
    {
        protected TView View
        {
            get;
            set;
        }
        
        public BaseDirector()
        {
        }

        protected abstract TViewModel CreateViewModel(params object[] args);
        protected abstract TView CreateView(TViewModel viewModel);
        protected abstract void PerformCleanup();

        protected virtual void ComposeView(bool showModal, Window owner, params object[] args)
        {
            // A call made while a view exists is ignored, so a director composes at most one
            // window at a time.
            if (null != View) return;

            TViewModel viewModel = CreateViewModel(args);
            View = CreateView(viewModel);

            if (null != View)
            {
                // The owner is applied only when the view really is a WPF Window. If CreateView
                // returned null, nothing is shown.
                if (null != owner)
                {
                    Window window = View as Window;
                    if (null != window) window.Owner = owner;
                }
                if (showModal)
                {
                    View.ShowDialog();
                }
                else
                {
                    View.Show();
                }
            }
        }

        // IViewDirector members
        public Action ViewDidClose
        {
            get;
            set;
        }
        public virtual void ComposeView(bool showModal, Window owner)
        {
            // Passing null to the params parameter hands CreateViewModel a null array rather than
            // an empty one.
            ComposeView(showModal, owner, null);
        }
        public virtual void CloseView()
        {
            if (null == View) return;
            // A view the user already closed is not closed again, but is still cleared below.
            if (View.IsOpen)
                View.Close();
            // View is cleared before the callback, so ViewDidClose handlers can compose a new view
            // without hitting the early return in ComposeView.
            View = default(TView);

            PerformCleanup();

            if (null != ViewDidClose) ViewDidClose();
        }
        public virtual void HideView()
        {
            if (null == View) return;
            if (!View.IsOpen) return;

            View.Hide();
        }
        public virtual bool ActivateView()
        {
            if (null == View) return false;
            if (!View.IsOpen) return false;

            // Show comes first so that a hidden view becomes visible again before it is brought to
            // the front. The result is whatever Activate returns.
            View.Show();
            return View.Activate();
        }
    }
}
