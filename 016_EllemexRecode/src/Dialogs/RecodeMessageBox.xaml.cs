/*
 * Defines four task-list dialogs built on CustomTaskListDlg. Each one fills its header and title
 * from localized strings and adds command-link tasks that map to a result value. The value passed
 * to the base constructor is the dialog's default result, which is Cancel in every case here.
 * Tasks are added in display order, all with the same command-link icon and -1 as the last
 * argument.
 */
using System.Windows;
using System.Windows.Controls;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.DeviceControl;
using Ellemex.Recode.JobManager;
using Ellemex.Recode.Recorder;
using Ellemex.Recode.Resources;
using Ellemex.Recode.Settings;
using Ellemex.Recode.Utilities;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Dialogs
{
    internal class SourceNotFoundDlg : CustomTaskListDlg<InteractionResult>
    {
        public SourceNotFoundDlg(RecodeJob job) : base(InteractionResult.Cancel)
        {
            // The job title fills the placeholder in the localized message through string.Format.
            txtHeader.Text = string.Format(StringLoader.Load("idsSourceNotFoundDlgMessage"), job.Title);
            this.Title = StringLoader.Load("idsSourceNotFoundDlgTitle");

            // Browse is the only task offered; Cancel is the default handed to the base.
            AddTaskLocalized("idsSourceNotFoundDlgBrowseBtn", "idsSourceNotFoundDlgBrowseBtnMsg", InteractionResult.Browse, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
        }
    }
}

namespace Ellemex.Recode.Dialogs
{
    internal class DiscNotEmptyDlg : CustomTaskListDlg<InteractionResult>
    {
        public DiscNotEmptyDlg(RecodeJob job) : base(InteractionResult.Cancel)
        {
            txtHeader.Text = string.Format(StringLoader.Load("idsDiscNotEmptyDlgMessage"), job.Title);
            // Unlike SourceNotFoundDlg, this dialog also puts the job title into the window title.
            this.Title = string.Format(StringLoader.Load("idsDiscNotEmptyDlgTitle"), job.Title);

            // OK and Cancel are both offered as explicit tasks, and Cancel is also the base
            // default.
            AddTaskLocalized("idsDiscNotEmptyOkBtn", "idsDiscNotEmptyOkBtnBtnMsg", InteractionResult.OK, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
            AddTaskLocalized("idsDiscNotEmptyCancelBtn", "idsDiscNotEmptyCancelBtnMsg", InteractionResult.Cancel, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
        }
    }
}

namespace Ellemex.Recode.Dialogs
{
    internal class ProfileExistsDlg : CustomTaskListDlg<InteractionResult>
    {
        public ProfileExistsDlg() : base(InteractionResult.Cancel)
        {
            this.Title = StringLoader.Load("idsProfileAlreadyExistsCaption");
            txtHeader.Text = StringLoader.Load("idsProfileAlreadyExistsMessage");
            AddTaskLocalized("idsOverwrite", "idsProfileOverwrite", InteractionResult.OK, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
            // Changing the name or device reuses InteractionResult.Browse, while overwriting maps
            // to OK.
            AddTaskLocalized("idsChangeNameOrDevice", "idsChooseOtherProfileOrDevice", InteractionResult.Browse, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
        }
    }
}

namespace Ellemex.Recode.Dialogs
{
    internal class SwitchToMainMovieDlg : CustomTaskListDlg<ModeChangeSelection> 
    {
        public SwitchToMainMovieDlg() : base(ModeChangeSelection.Cancel)
        {
            // Of the dialogs here, only this one sets AbortButtonKind explicitly, to
            // ButtonKind.Cancel.
            AbortButtonKind = ButtonKind.Cancel;
            txtHeader.Text = StringLoader.Load("idsDlgMessageNoMenuesSelected");
            Title = StringLoader.Load("idsDlgCaptionNoMenuesSelected");

            // The three choices map to ModeChangeSelection values, so callers receive
            // SwitchToMainMovie, ReselectMenues or ContinueAsItIs rather than an
            // InteractionResult.
            AddTaskLocalized("idsCaptionSwitchToMainMovie", "idsDescSwitchToMainMovie", ModeChangeSelection.SwitchToMainMovie, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
            AddTaskLocalized("idsCaptionReselectMenues", "idsDescReselectMenues", ModeChangeSelection.ReselectMenues, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
            AddTaskLocalized("idsCaptionKeepTheCurrentMode", "idsDescKeepTheCurrentMode", ModeChangeSelection.ContinueAsItIs, "/RecodeCore;component/Resources/Icons/icon_command_link_32.png", -1);
        }
    }
}
