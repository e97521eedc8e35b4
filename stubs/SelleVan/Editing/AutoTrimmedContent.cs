// Stand-in for the editing engine's AutoTrimmedContent: a message with a long and a short form; the short one is shown where the long one does not fit.

namespace SelleVan.Editing
{
    public class AutoTrimmedContent
    {
        public AutoTrimmedContent(string fullText, string shortText)
        {
            FullText = fullText;
            ShortText = shortText;
        }

        public string FullText { get; private set; }

        public string ShortText { get; private set; }

        public override string ToString()
        {
            return FullText;
        }
    }
}
