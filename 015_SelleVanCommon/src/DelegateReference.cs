using System;
using System.Reflection;

namespace SelleVan.Common
{
    /// <summary>
    /// Holds a delegate strongly, or only weakly through its target so the subscriber can be collected.
    /// </summary>
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _weakReference;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException("delegate");
            }

            if (keepReferenceAlive)
            {
                _delegate = @delegate;
            }
            else
            {
                _weakReference = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        /// <summary>
        /// The delegate, or null when it was held weakly and its target has been collected.
        /// </summary>
        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                {
                    return _delegate;
                }
                if (_method.IsStatic)
                {
                    return Delegate.CreateDelegate(_delegateType, null, _method);
                }
                object target = _weakReference.Target;
                if (target != null)
                {
                    return Delegate.CreateDelegate(_delegateType, target, _method);
                }
                return null;
            }
        }
    }
}
