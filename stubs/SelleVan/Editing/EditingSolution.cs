// Stand-in for the editing engine's EditingSolution: the editor's shared events, configuration, status and title manager.

using System;
using System.Collections.Generic;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public static class EditingSolution
    {
        private static readonly EditingManager _manager = new EditingManager();
        private static readonly Dictionary<string, string> _needParseAudios = new Dictionary<string, string>();

        /// <summary>
        /// The editor shares the application's event aggregator, so the program and the editing
        /// screens see the same events.
        /// </summary>
        public static TEventType GetEvent<TEventType>() where TEventType : EventBase
        {
            return AppSolution.GetEvent<TEventType>();
        }

        public static Configuration Configuration
        {
            get { return AppSolution.Configuration; }
        }

        public static EditingManager Manager
        {
            get { return _manager; }
        }

        public static EditingStatus CurrentStatus
        {
            get { return _manager.EditingStatus; }
        }

        public static bool IsLoadingMovie { get; set; }

        /// <summary>
        /// Scale chosen last for new clips on the timeline; null when none was chosen.
        /// </summary>
        public static DefaultScaleType? TimelineScaleSelection { get; set; }

        public static string ConfigurationThemeGuid { get; set; }

        /// <summary>
        /// Audio files whose streams still have to be parsed after loading: file name to stream name.
        /// </summary>
        public static Dictionary<string, string> NeedParseAudios
        {
            get { return _needParseAudios; }
        }
    }
}
