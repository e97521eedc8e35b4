using System;
using NMPlaybackComponentLib;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// The source of a preview, with an optional action run on the player once it is set up (for
    /// example to pick the audio track).
    /// </summary>
    public class UriWithSetupCallback : Uri
    {
        public delegate void OnPlayerSetup(NMPCAdvancedMediaPlaybackClass mediaPlayer);

        public UriWithSetupCallback(string path, OnPlayerSetup onSetup)
            : base(path)
        {
            OnSetup = onSetup;
        }

        /// <summary>
        /// onSetup runs once the player is made, afterSetup once it is set up completely.
        /// </summary>
        public UriWithSetupCallback(string path, OnPlayerSetup onSetup, OnPlayerSetup afterSetup)
            : this(path, onSetup)
        {
            AfterSetup = afterSetup;
        }

        public OnPlayerSetup OnSetup { get; private set; }

        public OnPlayerSetup AfterSetup { get; private set; }
    }
}
