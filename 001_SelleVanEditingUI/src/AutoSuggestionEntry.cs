/*
 * Holds one suggestion: the name shown through ToString and the keywords it matches. When no
 * keyword array is stored, the display name alone is used.
 */
namespace SelleVan.EditingUI
{
    public class AutoSuggestionEntry
    {
        private string[] keywordStrings;
        private string displayString;

        public string[] KeywordStrings
        {
            get
            {
                // Passing no keywords gives an empty array, not null, so this fallback runs only
                // for an explicit null. It is cached, and a later DisplayName change does not
                // update it.
                if (keywordStrings == null)
                {
                    keywordStrings = new string[] { displayString };
                }

                return keywordStrings;
            }
        }
        public string DisplayName
        {
            get { return displayString; }
            set { displayString = value; }
        }

        public AutoSuggestionEntry( string name, params string[] keywords )
        {
            displayString = name;
            keywordStrings = keywords;
        }

        public override string ToString()
        {
            return displayString;
        }
    }
}
