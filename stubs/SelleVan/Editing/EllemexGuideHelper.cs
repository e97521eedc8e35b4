// Stand-in for the in-app guide (the "guide this page" help): the guide content itself is not part of this build, so choosing a page and step shows nothing.

namespace SelleVan.Editing
{
    public class EllemexGuideHelper
    {
        private static readonly EllemexGuideHelper _instance = new EllemexGuideHelper();

        public static EllemexGuideHelper Instance
        {
            get { return _instance; }
        }

        public void Select(int feature, int option, int step, int subStep, int nextOption, int nextStep, string bookmark, string nextBookmark)
        {
        }
    }
}
