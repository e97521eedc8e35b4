using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The bbcode tags a parser knows, each with the span its content goes into: by default
    /// [b] bold, [i] italic and [u] underlined. Tag names are matched without regard to case.
    /// </summary>
    public class TagHandlers
    {
        private readonly Dictionary<string, Func<Span>> _handlers =
            new Dictionary<string, Func<Span>>(StringComparer.OrdinalIgnoreCase);

        public TagHandlers()
        {
            _handlers["b"] = () => new Bold();
            _handlers["i"] = () => new Italic();
            _handlers["u"] = () => new Underline();
        }

        /// <summary>
        /// Adds or replaces the span made for a tag.
        /// </summary>
        public void Add(string tagName, Func<Span> createSpan)
        {
            _handlers[tagName] = createSpan;
        }

        /// <summary>
        /// A new span for the tag; null for a tag not known here.
        /// </summary>
        public Span CreateSpan(string tagName)
        {
            Func<Span> create;
            return _handlers.TryGetValue(tagName, out create) ? create() : null;
        }
    }
}
