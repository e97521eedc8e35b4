using System;
using System.Collections.Generic;
using NMTTranscoderLib;

namespace Ellemex.Recode.Encoding.PTT.Helpers
{
    /// <summary>
    /// Reads and writes the chapters of an item through the transcoder's chapter option.
    /// </summary>
    public static class ChaptersHelper
    {
        /// <summary>
        /// A chapter: its name and where it starts.
        /// </summary>
        public class Chapter
        {
            public string Name { get; set; }
            /// <summary>Start in milliseconds.</summary>
            public long Start { get; set; }
        }

        public static IEnumerable<Chapter> GetChapters(INMTranscoderOptionChapters options)
        {
            List<Chapter> chapters = new List<Chapter>();
            int count = options.GetChapterCount();
            for (int i = 0; i < count; i++)
            {
                chapters.Add(new Chapter { Name = options.GetChapterName(i), Start = options.GetChapterStart(i) });
            }
            return chapters;
        }

        public static void SetChapters(INMTranscoderOptionChapters options, IEnumerable<Chapter> chapters)
        {
            options.ClearChapters();
            if (chapters == null)
            {
                return;
            }
            foreach (Chapter chapter in chapters)
            {
                options.AddChapter(chapter.Name, chapter.Start);
            }
        }
    }
}
