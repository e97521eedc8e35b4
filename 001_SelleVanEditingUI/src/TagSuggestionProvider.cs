using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The tags typed so far, offered again as suggestions for what is being typed.
    /// </summary>
    public class TagSuggestionProvider
    {
        private readonly List<string> _suggestions = new List<string>();

        public void AddSuggestion(string tag)
        {
            if (!string.IsNullOrEmpty(tag) && !_suggestions.Contains(tag, StringComparer.OrdinalIgnoreCase))
            {
                _suggestions.Add(tag);
            }
        }

        /// <summary>
        /// The known tags that start with the typed text, ignoring case.
        /// </summary>
        public IEnumerable<string> GetSuggestions(string filter)
        {
            return _suggestions.Where(s => string.IsNullOrEmpty(filter) || s.StartsWith(filter, StringComparison.OrdinalIgnoreCase));
        }
    }
}
