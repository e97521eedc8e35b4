// Stand-in for the editing engine's AutoTrimmedContent: a message with a long and a short form; the long one is shown.

namespace SelleVan.Editing
{
    public class AutoTrimmedContent
    {
        public AutoTrimmedContent(string fullText, string shortText)
        {
            FullText = fullText;
        }

        public string FullText { get; private set; }

        public override string ToString()
        {
            return FullText;
        }
    }
}
