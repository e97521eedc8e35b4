// Stand-in for the engine's autoplay player list: reads the handlers Windows registers for the autoplay event of the medium (none where the registry has none).
using System.Collections.Generic;
using Microsoft.Win32;

namespace Ellemex.Recode.Utilities
{
    public class AutoPlayInfos
    {
        private const string HandlersKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers";

        public AutoPlayInfos(AutoPlayType type, string defaultPlayerName)
        {
            Players = new List<AutoPlayInfo>();
            string eventName = "PlayVideoFilesOnArrival";
            try
            {
                using (RegistryKey events = Registry.LocalMachine.OpenSubKey(HandlersKey + @"\EventHandlers\" + eventName))
                {
                    if (events == null)
                    {
                        return;
                    }
                    foreach (string handler in events.GetValueNames())
                    {
                        using (RegistryKey handlerKey = Registry.LocalMachine.OpenSubKey(HandlersKey + @"\Handlers\" + handler))
                        {
                            if (handlerKey != null)
                            {
                                Players.Add(new AutoPlayInfo(handlerKey.GetValue("Action") as string ?? handler, handlerKey.GetValue("InvokeProgID") as string));
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // no autoplay information on this system
            }
        }

        public List<AutoPlayInfo> Players { get; private set; }
    }
}
