/*
 * Holds state shared across the whole process in static members. It has one event aggregator,
 * through which code such as the native dialog wrapper publishes NotifyCloseModelessDialogEvent,
 * and the Configuration and UserDataConfig objects, each loaded on first access and cached after
 * that. It also keeps the start command and shortcuts to the WPF main window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Windows.Threading;
using SelleVan.Common;

namespace SelleVan.Common
{
    public static class AppSolution
    {
        private static readonly IEventAggregator eventAggregator = new EventAggregator();
        /// <summary>
        /// Every caller goes through this one aggregator, so publishers and subscribers anywhere in
        /// the process reach each other through the same event objects.
        /// </summary>
        public static TEventType GetEvent<TEventType>() where TEventType: EventBase
        {
            return eventAggregator.GetEvent<TEventType>();
        }

        private static Configuration configuration;
        public static Configuration Configuration
        {
            get
            {
                if(configuration == null)
                {
                    configuration = Configuration.Load();
                }

                return configuration;
            }
        }

        static UserDataConfig userDataConfig;
        public static UserDataConfig UserDataConfig
        {
            get
            {
                if (userDataConfig == null)
                {
                    userDataConfig = UserDataConfig.Load();
                }

                return userDataConfig;
            }
        }

        /// <summary>
        /// The command the program was started with; None unless the start sets it.
        /// </summary>
        public static CmdType cmdType = CmdType.None;

        public static IntPtr MainWindowHandle
        {
            get
            {
                // Returns IntPtr.Zero while the main window has no native window yet, for example
                // before it is first shown.
                return new WindowInteropHelper(Application.Current.MainWindow).Handle;
            }
        }

        public static Window MainWindow
        {
            get
            {
                return Application.Current.MainWindow;
            }
        }

        public static void SetRemainMemory(int mb)
        {
            DirectShowBuilder.SetRemainMemory(mb);
        }
    }
}
