/*
 * Turns a bbcode string into a sequence of WPF Inline elements. Each static Parse call wraps the
 * input in a new BbcodeBuffer held by a throwaway parser instance. It hands that buffer to a
 * MixedContentParser, optionally with caller-supplied TagHandlers, which does the actual parsing.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace SelleVan.EditingUI
{
    public class BbcodeExtensionParser
    {
        private readonly BbcodeBuffer inputStream;
        /// <summary>
        /// Private, so an instance exists only inside one static Parse call and its buffer is never
        /// shared between calls.
        /// </summary>
        private BbcodeExtensionParser(string input)
        {
            this.inputStream = new BbcodeBuffer(input);
        }

        IEnumerable<Inline> Parse()
        {
            return new MixedContentParser(this.inputStream).ParseContent();
        }

        IEnumerable<Inline> Parse(TagHandlers tagHandlers)
        {
            return new MixedContentParser(this.inputStream, tagHandlers).ParseContent();
        }

        /// <param name="input">Bbcode</param>
        public static IEnumerable<Inline> Parse(string input)
        {
            BbcodeExtensionParser parser = new BbcodeExtensionParser(input);
            return parser.Parse();
        }

        /// <param name="input">Bbcode</param>
        public static IEnumerable<Inline> Parse(string input, TagHandlers tags)
        {
            BbcodeExtensionParser parser = new BbcodeExtensionParser(input);
            return parser.Parse(tags);
        }
    }
}
