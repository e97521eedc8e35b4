/*
 * Keeps a tag list per file path for the session in one static dictionary whose keys match without
 * regard to case. Reading hands back a copy, adding appends only tags not yet present, and
 * removing drops every match ignoring case. A null path reads as no tags and leaves the store
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The tags the user gives media files, kept per file for the session.
    /// </summary>
    public static class TagManager
    {
        private static readonly Dictionary<string, List<string>> _tags = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public static IList<string> GetTagsForFile(string filePath)
        {
            List<string> tags;
            // ToList returns a copy, so a caller that changes the result leaves the stored list as
            // it was.
            return filePath != null && _tags.TryGetValue(filePath, out tags) ? tags.ToList() : new List<string>();
        }

        public static void AddTagsToFile(string filePath, IEnumerable<string> tags)
        {
            if (filePath == null)
            {
                return;
            }
            List<string> fileTags;
            if (!_tags.TryGetValue(filePath, out fileTags))
            {
                fileTags = new List<string>();
                _tags.Add(filePath, fileTags);
            }
            foreach (string tag in tags)
            {
                // Contains uses the default case-sensitive comparison, so "Red" and "red" are both
                // kept here, while RemoveTagsFromFile takes out both.
                if (!fileTags.Contains(tag))
                {
                    fileTags.Add(tag);
                }
            }
        }

        /// <summary>
        /// Removes the tags, ignoring case.
        /// </summary>
        public static void RemoveTagsFromFile(string filePath, IEnumerable<string> tags)
        {
            List<string> fileTags;
            if (filePath == null || !_tags.TryGetValue(filePath, out fileTags))
            {
                return;
            }
            foreach (string tag in tags)
            {
                fileTags.RemoveAll(t => string.Equals(t, tag, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
