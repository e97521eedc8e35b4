// Stand-in for the in-app guide (the "guide this page" help): keeps the page and step last chosen; the guide content itself is not part of this build, so nothing is shown.

namespace SelleVan.Editing
{
    public class EllemexGuideHelper
    {
        private static readonly EllemexGuideHelper _instance = new EllemexGuideHelper();

        public static EllemexGuideHelper Instance
        {
            get { return _instance; }
        }

        public int Feature { get; private set; }

        public int Option { get; private set; }

        public int Step { get; private set; }

        public string Bookmark { get; private set; }

        public void Select(int feature, int option, int step, int subStep, int nextOption, int nextStep, string bookmark, string nextBookmark)
        {
            Feature = feature;
            Option = option;
            Step = step;
            Bookmark = bookmark;
        }
    }
}
