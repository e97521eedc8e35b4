using System;
using System.IO;

namespace Ellemex.Recode.Helper.SimpleTextLogger
{
    /// <summary>
    /// Appends lines and exceptions to a text file.
    /// </summary>
    public class TextFileLogger
    {
        private readonly object _lock = new object();

        public TextFileLogger(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        /// <summary>
        /// Appends the text; with addTime the line starts with the current time.
        /// </summary>
        public void WriteLine(string text, bool addTime = true)
        {
            string line = addTime ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text : text;
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(FilePath, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // logging must not stop the program
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        public void WriteException(Exception ex)
        {
            if (ex != null)
            {
                WriteLine("Exception: " + ex, true);
            }
        }
    }
}
