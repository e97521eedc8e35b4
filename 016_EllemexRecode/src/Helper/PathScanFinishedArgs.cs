using System;
using Ellemex.Recode.Base;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// What a finished path scan found: the paths of the accepted media type and how to add them.
    /// </summary>
    public class PathScanFinishedArgs : EventArgs
    {
        public string[] FoundPaths { get; set; }
        public MediaSourceType MediaType { get; set; }
        public FileScanResult ScanResult { get; set; }
        public AddingStrategy AddingStrategy { get; set; }
        public bool DeleteSourceWhenNotNeeded { get; set; }
    }
}
