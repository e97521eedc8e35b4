using System;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Opens a nested update on creation and closes it on Dispose: use it in a using block.
    /// </summary>
    public sealed class NestedUpdater : IDisposable
    {
        private INestedUpdate _target;

        public NestedUpdater(INestedUpdate target)
        {
            _target = target;
            _target.UpdateReferenceCounter++;
        }

        public void Dispose()
        {
            if (_target != null)
            {
                _target.UpdateReferenceCounter--;
                _target = null;
            }
        }
    }
}
