/*
 * Turns the media-type flags a scan found into a list of choices. Each set flag adds one localized
 * entry, and that flag is the entry's value.
 */
using System;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Asks which of the found media types to import; closing without a choice gives 0.
    /// </summary>
    public class SelectMediaSourceDlg : CustomTaskListDlg<MediaSourceType>
    {
        public SelectMediaSourceDlg(MediaSourceType foundTypes)
            : base(0)
        {
            Title = Ellemex.Recode.Resources.StringLoader.Load("idsDlgCaptionSelectMediaType");
            txtHeader.Text = Ellemex.Recode.Resources.StringLoader.Load("idsDlgMessageSelectMediaType");
            AddIfFound(foundTypes, MediaSourceType.DVD, "idsImportDVD");
            AddIfFound(foundTypes, MediaSourceType.BD, "idsImportBD");
            AddIfFound(foundTypes, MediaSourceType.AVCHD, "idsImportAVCHD");
            AddIfFound(foundTypes, MediaSourceType.VideoFile, "idsImportVideo");
            AddIfFound(foundTypes, MediaSourceType.Audio, "idsImportAudio");
        }

        private void AddIfFound(MediaSourceType foundTypes, MediaSourceType type, string titleKey)
        {
            // This is a bitwise test, so foundTypes may carry several flags. For example, DVD |
            // Audio adds two entries, DVD first, because the order of the constructor's calls
            // fixes the order of the list.
            if ((foundTypes & type) != 0)
            {
                // The same key is used for the title and the description, and every entry gets the
                // same command-link icon.
                AddTaskLocalized(titleKey, titleKey, type, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
            }
        }
    }
}
