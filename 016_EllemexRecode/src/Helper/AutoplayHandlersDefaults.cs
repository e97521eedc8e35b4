/*
 * Resets the user's autoplay choice for DVD, Blu-ray and audio CD insertion back to the always-ask
 * handler. It writes that handler as the default value of each event's key under both autoplay
 * registry branches, then deletes the per-user chosen values. Every registry error is ignored.
 */
using System;
using System.Windows.Forms;
using NMTTranscoderLib;

namespace Ellemex.Recode.Helper
{
    public static class AutoplayHandlersDefaults
    {
        private static readonly string EventHandlersDefaultSelection = @"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\EventHandlersDefaultSelection\";
        private static readonly string UserChosenExecuteHandlers = @"Software\Microsoft\Windows\CurrentVersion\Explorer\AutoplayHandlers\UserChosenExecuteHandlers\";
        private static readonly string AlwaysAskHandler = "MSPromptEachTime";
        /// <summary>
        /// Event names, each of which becomes a subkey under both autoplay branches.
        /// </summary>
        private static readonly string[] AutoplayHandlers = { "PlayDVDMovieOnArrival", "PlayBluRayOnArrival", "PlayCDAudioOnArrival" };


        /// <summary>
        /// For each event, both branch keys get the ask handler. The clean-up of the chosen values
        /// runs on each pass of the loop.
        /// </summary>
        public static void Reset()
        {
            foreach (var handler in AutoplayHandlers)
            {
                SetDefaultKeyValue(EventHandlersDefaultSelection + handler, AlwaysAskHandler);
                SetDefaultKeyValue(UserChosenExecuteHandlers + handler, AlwaysAskHandler);
                RemovePerDriveSettings();
            }
        }

        /// <summary>
        /// CreateSubKey opens the key or creates it if missing. The empty name addresses the key's
        /// default value.
        /// </summary>
        private static void SetDefaultKeyValue(string keyName, string value)
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyName))
                {
                    key.SetValue("", value);
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// Deletes every named value on the UserChosenExecuteHandlers key itself. The unnamed
        /// default and the subkeys written by Reset stay in place.
        /// </summary>
        private static void RemovePerDriveSettings()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(UserChosenExecuteHandlers))
                {
                    foreach (var name in key.GetValueNames())
                    {
                        if (!string.IsNullOrEmpty(name))
                            key.DeleteValue(name);
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
