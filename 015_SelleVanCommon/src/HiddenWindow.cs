using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Interop;

namespace SelleVan.Common
{
    /// <summary>
    /// An invisible native window that receives the graph's notify messages and hands each one to
    /// the hooks added to it, in order, until one marks it handled.
    /// </summary>
    internal class HiddenWindow : NativeWindow
    {
        private readonly List<HwndSourceHook> _hooks = new List<HwndSourceHook>();

        public void AddHook(HwndSourceHook hook)
        {
            lock (_hooks)
            {
                _hooks.Add(hook);
            }
        }

        public void RemoveHook(HwndSourceHook hook)
        {
            lock (_hooks)
            {
                _hooks.Remove(hook);
            }
        }

        protected override void WndProc(ref Message m)
        {
            HwndSourceHook[] hooks;
            lock (_hooks)
            {
                hooks = _hooks.ToArray();
            }
            bool handled = false;
            foreach (HwndSourceHook hook in hooks)
            {
                IntPtr result = hook(m.HWnd, m.Msg, m.WParam, m.LParam, ref handled);
                if (handled)
                {
                    m.Result = result;
                    return;
                }
            }
            base.WndProc(ref m);
        }
    }
}
