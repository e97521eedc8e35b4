/*
 * Holds a fixed set of application-wide command objects for easy-mode editing actions. Each one is
 * created when the class is first touched and is never replaced, so any code that reads a field
 * gets the same instance.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public static class EasyModeCommands
    {
        /// <summary>
        /// Because these fields are static readonly, each keeps one instance for the life of the
        /// process and callers cannot swap it out.
        /// </summary>
        public static readonly CompositeCommand DeleteItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand SelectAllItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand CopyItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand PasteItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand CutItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand UnSelectAllItemsCommand = new CompositeCommand();
        public static readonly CompositeCommand FullScaleCommand = new CompositeCommand();
        public static readonly CompositeCommand ZoomOutCommand = new CompositeCommand();
        public static readonly CompositeCommand ZoomInCommand = new CompositeCommand();
        public static readonly CompositeCommand RemoveAllBeatRhythmMarkersCommand = new CompositeCommand();
        public static readonly CompositeCommand CreateNewBeatRhythmMarkerCommand = new CompositeCommand();
        public static readonly CompositeCommand BeatDetectReadjustCommand = new CompositeCommand();
        public static readonly CompositeCommand TextCutCommand = new CompositeCommand();
    }
}
