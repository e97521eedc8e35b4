using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Reads and writes subtitles in the SubRip (.srt) format: numbered blocks of a time line
    /// "hh:mm:ss,fff --> hh:mm:ss,fff" and one or more lines of text, separated by blank lines.
    /// </summary>
    public static class SrtSubtitleParser
    {
        private static readonly Regex TimeLine = new Regex(
            @"^\s*(\d+):(\d{1,2}):(\d{1,2})[,.](\d{1,3})\s*-->\s*(\d+):(\d{1,2}):(\d{1,2})[,.](\d{1,3})",
            RegexOptions.CultureInvariant);

        /// <summary>
        /// Reads an SRT file (any encoding with a byte order mark, else UTF-8).
        /// </summary>
        public static List<SrtSubtitleEntry> ParseFile(string path)
        {
            return Parse(File.ReadAllText(path, Encoding.UTF8));
        }

        /// <summary>
        /// Entries in file order. A block without a valid time line, or whose end is before its
        /// start, makes the text invalid: FormatException. Text with no block at all is invalid too.
        /// </summary>
        public static List<SrtSubtitleEntry> Parse(string content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            List<SrtSubtitleEntry> entries = new List<SrtSubtitleEntry>();
            string[] lines = content.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int i = 0;
            while (i < lines.Length)
            {
                // Skip blank lines between blocks.
                if (lines[i].Trim().Length == 0)
                {
                    i++;
                    continue;
                }

                // The block number is optional; the time line is not.
                Match match = TimeLine.Match(lines[i]);
                if (!match.Success && i + 1 < lines.Length)
                {
                    i++;
                    match = TimeLine.Match(lines[i]);
                }
                if (!match.Success)
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Line {0} is not an SRT time line.", i + 1));
                }

                TimeSpan start = ToTime(match, 1);
                TimeSpan end = ToTime(match, 5);
                if (end < start)
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Line {0} ends before it starts.", i + 1));
                }
                i++;

                StringBuilder text = new StringBuilder();
                while (i < lines.Length && lines[i].Trim().Length > 0)
                {
                    if (text.Length > 0)
                    {
                        text.Append('\n');
                    }
                    text.Append(lines[i].TrimEnd());
                    i++;
                }

                entries.Add(new SrtSubtitleEntry(start, end, text.ToString()));
            }

            if (entries.Count == 0)
            {
                throw new FormatException("No subtitle found.");
            }
            return entries;
        }

        /// <summary>
        /// The entries as an SRT file, numbered from 1.
        /// </summary>
        public static string FormatSrt(IList<SrtSubtitleEntry> entries)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < entries.Count; i++)
            {
                SrtSubtitleEntry entry = entries[i];
                builder.Append((i + 1).ToString(CultureInfo.InvariantCulture)).Append("\r\n");
                builder.Append(FormatTime(entry.StartTime)).Append(" --> ").Append(FormatTime(entry.EndTime)).Append("\r\n");
                builder.Append((entry.Text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n")).Append("\r\n");
                builder.Append("\r\n");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Only the texts, one entry a line.
        /// </summary>
        public static string FormatText(IList<SrtSubtitleEntry> entries)
        {
            StringBuilder builder = new StringBuilder();
            foreach (SrtSubtitleEntry entry in entries)
            {
                builder.Append((entry.Text ?? string.Empty).Replace("\r\n", " ").Replace("\n", " ")).Append("\r\n");
            }
            return builder.ToString();
        }

        private static TimeSpan ToTime(Match match, int group)
        {
            int hours = int.Parse(match.Groups[group].Value, CultureInfo.InvariantCulture);
            int minutes = int.Parse(match.Groups[group + 1].Value, CultureInfo.InvariantCulture);
            int seconds = int.Parse(match.Groups[group + 2].Value, CultureInfo.InvariantCulture);
            string fraction = match.Groups[group + 3].Value.PadRight(3, '0');
            int milliseconds = int.Parse(fraction, CultureInfo.InvariantCulture);
            if (minutes > 59 || seconds > 59)
            {
                throw new FormatException("Minutes and seconds run from 0 to 59.");
            }
            return new TimeSpan(0, hours, minutes, seconds, milliseconds);
        }

        private static string FormatTime(TimeSpan time)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00},{3:000}",
                (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds);
        }
    }
}
