using System.Collections.Generic;
using System.Text;
using System.Windows.Documents;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Turns bbcode into inlines: plain text becomes runs, a known tag's content goes into the span
    /// its handler makes (tags nest), and anything that is not a known tag is kept as text.
    /// A tag left open runs to the end of the text.
    /// </summary>
    public class MixedContentParser
    {
        private readonly BbcodeBuffer _input;
        private readonly TagHandlers _tagHandlers;

        public MixedContentParser(BbcodeBuffer input)
            : this(input, new TagHandlers())
        {
        }

        public MixedContentParser(BbcodeBuffer input, TagHandlers tagHandlers)
        {
            _input = input;
            _tagHandlers = tagHandlers ?? new TagHandlers();
        }

        public IEnumerable<Inline> ParseContent()
        {
            return ParseUntil(null);
        }

        private List<Inline> ParseUntil(string closingTag)
        {
            List<Inline> inlines = new List<Inline>();
            StringBuilder text = new StringBuilder();
            while (!_input.IsAtEnd)
            {
                int start = _input.Position;
                string tag = _input.ReadTag();
                if (tag == null)
                {
                    text.Append(_input.Read());
                    continue;
                }
                if (closingTag != null && string.Equals(tag, "/" + closingTag, System.StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                Span span = _tagHandlers.CreateSpan(tag);
                if (span == null)
                {
                    // Not a known tag: its text stays as written.
                    _input.Position = start;
                    text.Append(_input.Read());
                    continue;
                }
                Flush(text, inlines);
                span.Inlines.AddRange(ParseUntil(tag));
                inlines.Add(span);
            }
            Flush(text, inlines);
            return inlines;
        }

        private static void Flush(StringBuilder text, List<Inline> inlines)
        {
            if (text.Length > 0)
            {
                inlines.Add(new Run(text.ToString()));
                text.Length = 0;
            }
        }
    }
}
