// Stand-in for the in-app guide's topic numbers of the editing page.

namespace SelleVan.Editing
{
    public static class GuideThisPageOption
    {
        public const int SwitchToExpertMode_Landscape = 1;
        public const int SwitchToEasyMode_Landscape = 2;
        public const int SwitchMode_Portrait = 3;
    }
}
