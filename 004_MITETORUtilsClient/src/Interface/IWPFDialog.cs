/*
 * COM-visible contract, exposed as an IUnknown-based interface under a fixed GUID, for showing,
 * hiding, activating and closing a WPF dialog. It has a settable owner window and a settable
 * dispatcher on which calls run.
 */
namespace MITETOR.Utils.Client.Interface
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Threading;

    [Guid("0BDA41BA-F14A-4784-9FCB-C1D9B58E99F5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IWPFDialog
    {
        // Properties
        Window Owner
        {
            get;
            set;
        }
        Dispatcher MainDispatcher
        {
            get;
            set;
        }

        // Methods
        bool Activate();
        void Close();
        void Hide();
        void Show();
        void ShowDialog();
    }
}
