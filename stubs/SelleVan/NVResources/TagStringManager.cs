// Stand-in for the resource library's TagStringManager: turns a detected tag name into the UI language; no tag-name tables ship here, so names stay as detected.

namespace SelleVan.NVResources.TagStrings
{
    public class TagStringManager
    {
        private static readonly TagStringManager _instance = new TagStringManager();

        public static TagStringManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The tag name in the given language (a culture name); without a table for it, the name itself.
        /// </summary>
        public string ConvertTagString(string language, string name)
        {
            return name;
        }
    }
}
