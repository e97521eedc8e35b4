namespace Ellemex.Recode.Helper.GoogleAnalytics
{
    /// <summary>
    /// What the analytics needs to know about the current import: whether it came from a disc
    /// structure on disk and which files came in by drag and drop, as local or audio files.
    /// </summary>
    public class GAnalyticsStateManager
    {
        private static readonly GAnalyticsStateManager instance = new GAnalyticsStateManager();

        private GAnalyticsStateManager()
        {
            ListManagerForDragDropFile = new GAnalyticsFileList();
            ListManagerForLocalFile = new GAnalyticsFileList();
            ListManagerForAudioFile = new GAnalyticsFileList();
        }

        public static GAnalyticsStateManager Instance
        {
            get { return instance; }
        }

        public bool IsFromDiscStruct { get; set; }
        public GAnalyticsFileList ListManagerForDragDropFile { get; private set; }
        public GAnalyticsFileList ListManagerForLocalFile { get; private set; }
        public GAnalyticsFileList ListManagerForAudioFile { get; private set; }
    }
}
