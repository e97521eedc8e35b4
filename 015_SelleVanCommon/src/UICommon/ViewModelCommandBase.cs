/*
 * Base ICommand bound to a view model of type T: subclasses supply Execute, may override
 * CanExecuteExternal, and call OnCanExecuteChanged so bound controls query CanExecute again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace SelleVan.Common
{
    public abstract class ViewModelCommandBase<T> : ICommand where T:class
    {
        protected T viewModel;
        protected bool isBind2Enable;

        public abstract void Execute(object parameter);

        public ViewModelCommandBase(T viewModel)
        {
            this.viewModel = viewModel;
            this.isBind2Enable = false;
        }

        public ViewModelCommandBase(T viewModel, bool isBind2Enable)
        {
            this.viewModel = viewModel;
            this.isBind2Enable = isBind2Enable;
        }

        #region ICommand Members

        /// <summary>
        /// With isBind2Enable set, the first query returns true and clears the flag. Every later
        /// query, and every query when the flag was never set, goes to CanExecuteExternal, which
        /// returns true unless overridden.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (isBind2Enable)
            {
                isBind2Enable = false;
                return true;
            }

            return CanExecuteExternal(parameter);
        }

        public virtual bool CanExecuteExternal(object parameter)
        {
            return true;
        }

        private EventHandler eb;
        /// <summary>
        /// Add and remove run a compare-and-swap loop without a lock: they build a new delegate
        /// from a snapshot of eb and store it only if eb still equals that snapshot, otherwise they
        /// retry with the newer value, so concurrent subscriptions are not lost.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                EventHandler eh = eb;
                EventHandler eh2;
                do
                {
                    eh2 = eh;
                    EventHandler eh3 = (EventHandler)Delegate.Combine(eh2, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref eb, eh3, eh2);
                } 
                while (eh != eh2);
            }
            remove
            {
                EventHandler eh = eb;
                EventHandler eh2;
                do
                {
                    eh2 = eh;
                    EventHandler eh3 = (EventHandler)Delegate.Remove(eh2, value);
                    eh = System.Threading.Interlocked.CompareExchange(ref eb, eh3, eh2);
                } 
                while (eh != eh2);
            }
        }

        protected void OnCanExecuteChanged()
        {
            if( eb != null )
                eb(this, EventArgs.Empty);
        }
        #endregion
    }
}
