using System;
using System.IO;

namespace Ellemex.Recode.Helper.Logs
{
    /// <summary>
    /// The log of automated test runs: one line per finished job (source, profile, hardware mode,
    /// duration), written only when the program was started with the automation switch.
    /// </summary>
    public class AutomaticTestingToolLog
    {
        private static readonly AutomaticTestingToolLog instance = new AutomaticTestingToolLog();
        private readonly object _lock = new object();

        private AutomaticTestingToolLog()
        {
            FilePath = Path.Combine(Path.GetTempPath(), "EllemexRecodeAutomation.log");
        }

        public static AutomaticTestingToolLog Instanse
        {
            get { return instance; }
        }

        public string FilePath { get; set; }

        public void AppendLog(string sourcePath, string outputFormat, string hwMode, int durationMilliseconds)
        {
            if (!Locator.Instance.IsAutomatedRun)
            {
                return;
            }
            lock (_lock)
            {
                File.AppendAllText(FilePath, string.Format("{0}\t{1}\t{2}\t{3}{4}", sourcePath, outputFormat, hwMode, durationMilliseconds, Environment.NewLine));
            }
        }
    }
}
