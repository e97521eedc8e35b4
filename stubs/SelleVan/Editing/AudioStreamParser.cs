// Stand-in for the editing engine's AudioStreamParser: parses an audio stream of a file added while loading; there is no audio decoder in this build, so each parse fails at once and its failure action runs.

using System;
using System.Windows;

namespace SelleVan.Editing
{
    public class AudioStreamParser
    {
        private static readonly AudioStreamParser _instance = new AudioStreamParser();

        public static AudioStreamParser Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The failure action runs on the UI thread (or here when there is no application).
        /// </summary>
        public void RunAsync(string fileName, string streamName, Action onFailed)
        {
            if (onFailed == null)
            {
                return;
            }
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.BeginInvoke(onFailed);
            }
            else
            {
                onFailed();
            }
        }
    }
}
