/*
 * Offers one entry for each disc structure the scanner found, but only for the disc kinds set in
 * mediaType. Each entry carries its path and the name of its kind.
 */
using System;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Asks which of several found disc structures to import; closing without a choice gives null.
    /// </summary>
    public class SelectOpticalDiscSourceDlg : CustomTaskListDlg<string>
    {
        public SelectOpticalDiscSourceDlg(ImportPathScanner scanner, MediaSourceType mediaType)
            : base(null)
        {
            Title = Ellemex.Recode.Resources.StringLoader.Load("idsDlgCaptionSelectDisc");
            txtHeader.Text = Ellemex.Recode.Resources.StringLoader.Load("idsDlgMessageSelectDisc");
            // Only these three disc kinds are checked, in this order. Flags of other kinds in
            // mediaType add nothing here.
            foreach (MediaSourceType type in new[] { MediaSourceType.DVD, MediaSourceType.BD, MediaSourceType.AVCHD })
            {
                // Kinds absent from mediaType are skipped, so a DVD-only scan never asks the
                // scanner for Blu-ray paths.
                if ((mediaType & type) == 0)
                {
                    continue;
                }
                foreach (string path in scanner.PathsOf(type))
                {
                    // No icon is passed, unlike the entries of the media type list.
                    AddTask(path, path, type.ToString(), null, -1);
                }
            }
        }
    }
}
