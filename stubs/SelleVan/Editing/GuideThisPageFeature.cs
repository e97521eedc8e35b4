// Stand-in for the in-app guide's page numbers.

namespace SelleVan.Editing
{
    public static class GuideThisPageFeature
    {
        public const int EditingModePage = 2;
    }
}
