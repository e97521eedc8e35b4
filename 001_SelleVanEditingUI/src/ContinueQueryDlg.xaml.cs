/*
 * Decides whether the user goes ahead with an action of a given QueryType, showing a modal
 * ContinueQueryDlg only when the user has not switched that query off.
 * ContinueQueryHelper.GetQueryResult reads the per-type "never show" flag with GetNeverShow. If
 * the flag is off, it picks a button layout, icon and title for the type and builds the dialog
 * with text from GetMessage. It returns true only when the dialog ends with a true result. The
 * dialog's OK handler writes the check box state back through SaveNeverShow. Both sides share the
 * flags in EditingSolution.Configuration.ConfirmDialog, so a saved flag suppresses later dialogs
 * of that type.
 */
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for ContinueQueryDlg.xaml
    /// </summary>
    public partial class ContinueQueryDlg : ToolWindow
    {
        /// <summary>
        /// Holds the dialog text; it defaults to null until a constructor assigns the message.
        /// </summary>
        public static readonly DependencyProperty WarningMessageProperty = DependencyProperty.Register("WarningMessage", typeof(string), typeof(ContinueQueryDlg), new UIPropertyMetadata(null));
        /// <summary>
        /// By default the info icon is hidden and the warning icon is shown; GetQueryResult swaps
        /// them for informational types.
        /// </summary>
        public static readonly DependencyProperty InfoIconVisibilityProperty = DependencyProperty.Register("InfoIconVisibility", typeof(Visibility), typeof(ContinueQueryDlg), new UIPropertyMetadata(Visibility.Hidden));
        public static readonly DependencyProperty WarningIconVisibilityProperty = DependencyProperty.Register("WarningIconVisibility", typeof(Visibility), typeof(ContinueQueryDlg), new UIPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Stays Unknown for the message-only constructor, and then OKButton_Click does not persist
        /// the check box.
        /// </summary>
        private QueryType _type = QueryType.Unknown;

        public ContinueQueryDlg()
        {
            InitializeComponent();
            // Owning the dialog with the main window keeps it above that window and ties its
            // minimizing and closing to it.
            this.Owner = AppSolution.MainWindow;
        }

        /// <summary>
        /// Close hides OK and Cancel and shows only Close. OkCancel keeps both buttons but relabels
        /// them with the localized OK and Cancel strings. YesNo leaves the buttons as the markup
        /// defines them.
        /// </summary>
        public ContinueQueryDlg(string message, QueryType type, QueryButton button) : this()
        {
            WarningMessage = message;
            _type = type;
            if (button == QueryButton.Close)
            {
                OKButton.Visibility = Visibility.Collapsed;
                CancelButton.Visibility = Visibility.Collapsed;
                CloseButton.Visibility = Visibility.Visible;
            }
            else if(button == QueryButton.OkCancel)
            {
                OKButton.Content = Strings.EditingUIOK;
                CancelButton.Content = Strings.EditingUICancel;
            }
        }

        /// <summary>
        /// A plain query: the Unknown type means no "never show" choice is saved, and the buttons
        /// keep the YesNo layout.
        /// </summary>
        public ContinueQueryDlg(string message) : this(message, QueryType.Unknown, QueryButton.YesNo)
        {

        }

        public string WarningMessage
        {
            get { return (string)GetValue(WarningMessageProperty); }
            set { SetValue(WarningMessageProperty, value); }
        }

        public Visibility InfoIconVisibility
        {
            get { return (Visibility)GetValue(InfoIconVisibilityProperty); }
            set { SetValue(InfoIconVisibilityProperty, value); }
        }

        public Visibility WarningIconVisibility
        {
            get { return (Visibility)GetValue(WarningIconVisibilityProperty); }
            set { SetValue(WarningIconVisibilityProperty, value); }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // This value becomes the true result that ShowDialog returns in GetQueryResult.
            DialogResult = true;
            if (_type != QueryType.Unknown)
            {
                // IsChecked is null in the indeterminate state; the stored flag is then left
                // unchanged.
                if (NeverShowAgain.IsChecked != null)
                {
                    // Saving happens only on this OK path, and it happens after DialogResult is
                    // set, so the flag is stored even though the caller already sees true.
                    ContinueQueryHelper.SaveNeverShow(_type, NeverShowAgain.IsChecked.Value);
                }
            }
            Close();
        }    
    }

    public static class ContinueQueryHelper
    {
        /// <summary>
        /// Returns true without any UI when GetNeverShow is true, which includes types it does not
        /// list. For example, DeleteAsset with its flag off shows a YesNo dialog with the warning
        /// icon and returns true only if ShowDialog yields true.
        /// </summary>
        public static bool GetQueryResult(QueryType type)
        {
            if(!GetNeverShow(type))
            {
                QueryButton button = QueryButton.YesNo;
                // These types are notices rather than questions, so they get a single Close
                // button.
                if (type == QueryType.MultiExport || type == QueryType.PreviewFailed || type == QueryType.OpenExpandWarnningInAdvancedMode || type == QueryType.OpenExpandWarnningInEasyMode || type == QueryType.BatteryWarning)
                {
                    button = QueryButton.Close;
                }
                else if(type == QueryType.MultiExportWarning)
                {
                    // MultiExportWarning keeps two buttons but shows them as OK and Cancel.
                    button = QueryButton.OkCancel;
                }
                ContinueQueryDlg dlg = new ContinueQueryDlg(GetMessage(type), type, button);
                // These types show the info icon in place of the warning icon; BatteryWarning and
                // MultiExport do the same below.
                if (type == QueryType.AdvModeToExpressMode || type == QueryType.AdCombineWarning)
                {
                    dlg.InfoIconVisibility = Visibility.Visible;
                    dlg.WarningIconVisibility = Visibility.Hidden;
                }
                if (type == QueryType.BatteryWarning)
                {
                    dlg.InfoIconVisibility = Visibility.Visible;
                    dlg.WarningIconVisibility = Visibility.Hidden;
                }
                // Types not matched here keep the window title from the markup.
                if (type == QueryType.ProjectSettingChanged || type == QueryType.TimelineSettingChanged)
                {
                    dlg.Title = Strings.EditingUIMovieOptions;
                }
                else if(type == QueryType.OpenExpandWarnningInEasyMode || type == QueryType.OpenExpandWarnningInAdvancedMode)
                {
                    dlg.Title = Strings.OpenExpandTitle;
                }
                // MultiExport sets its own title and icons after the checks above.
                if (type == QueryType.MultiExport)
                {
                    dlg.InfoIconVisibility = Visibility.Visible;
                    dlg.WarningIconVisibility = Visibility.Hidden;
                    dlg.Title = Strings.MultiExport;
                }
                // ShowDialog returns bool?; both null and false count as a refusal.
                var ret = dlg.ShowDialog();
                if (ret != null && ret.Value)
                {
                    return true;
                }
                return false;
            }
            // A suppressed query counts as accepted.
            return true;
        }

        /// <summary>
        /// Maps each type to its localized message. AdCombineWarning is looked up by resource key,
        /// and any unlisted type gets an empty string.
        /// </summary>
        public static string GetMessage(QueryType type)
        {
            if (type == QueryType.DeleteAsset)
            {
                return Strings.EditingUIMessageDeleteAssets;
            }
            if (type == QueryType.TimelineSettingChanged)
            {
                return Strings.EditingUIMessageTimelineSettingChanged;
            }
            if (type == QueryType.ProjectSettingChanged)
            {
                return  Strings.EditingUIMessageProjectSettingChanged;
            }
            if (type == QueryType.TLSettingNotCompatible)
            {
                return Strings.EditingUIMessageTLSettingNotCompatible;
            }
            if (type == QueryType.PreviewFailed)
            {
                return Strings.EditingUIMessageMissingDirect3D;
            }
            if (type == QueryType.AdvModeToExpressMode)
            {
                return Strings.SwitchBackToEasyModeTip;
            }
            if (type == QueryType.OpenExpandWarnningInEasyMode)
            {
                return Strings.OpenExpandWarnningInEasyMode;
            }
            if (type == QueryType.OpenExpandWarnningInAdvancedMode)
            {
                return Strings.OpenExpandWarnningInAdvancedMode;
            }
            if (type == QueryType.BatteryWarning)
            {
                return Strings.SystemOnBatteryWarning;
            }
            if (type == QueryType.MultiExport)
            {
                return Strings.MultiExportTip;
            }
            if(type == QueryType.MultiExportWarning)
            {
                return Strings.MultiExportWarning;
            }
            if (type == QueryType.AdCombineWarning)
            {
                return Strings.GetString("idsAdCombineWarning");
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the stored suppression flag for each listed type, and true for any other type,
        /// so GetQueryResult skips the dialog for those types. AdvModeToExpressMode is read from
        /// the EasyModeToAdvancedMode setting, the same one SaveNeverShow writes.
        /// </summary>
        public static bool GetNeverShow(QueryType type)
        {
            if (type == QueryType.DeleteAsset)
            {
                return EditingSolution.Configuration.ConfirmDialog.DeleteAsset;
            }
            if (type == QueryType.TimelineSettingChanged)
            {
                return EditingSolution.Configuration.ConfirmDialog.TimelineSettingChanged;
            }
            if (type == QueryType.ProjectSettingChanged)
            {
                return EditingSolution.Configuration.ConfirmDialog.ProjectSettingChanged;
            }
            if (type == QueryType.TLSettingNotCompatible)
            {
                return EditingSolution.Configuration.ConfirmDialog.TimelineSettingNotCompatible;
            }
            if (type == QueryType.PreviewFailed)
            {
                return EditingSolution.Configuration.ConfirmDialog.PreviewFailed;
            }
            if (type == QueryType.AdvModeToExpressMode)
            {
                return EditingSolution.Configuration.ConfirmDialog.EasyModeToAdvancedMode;
            }
            if (type == QueryType.OpenExpandWarnningInEasyMode)
            {
                return EditingSolution.Configuration.ConfirmDialog.OpenExpandWarnningInEasyMode;
            }
            if (type == QueryType.OpenExpandWarnningInAdvancedMode)
            {
                return EditingSolution.Configuration.ConfirmDialog.OpenExpandWarnningInAdvancedMode;
            }
            if (type == QueryType.BatteryWarning)
            {
                return EditingSolution.Configuration.ConfirmDialog.BatteryWarning;
            }
            if (type == QueryType.MultiExport)
            {
                return EditingSolution.Configuration.ConfirmDialog.MultiExport;
            }
            if (type == QueryType.MultiExportWarning)
            {
                return EditingSolution.Configuration.ConfirmDialog.MultiExportWarning;
            }
            if(type == QueryType.AdCombineWarning)
            {
                return EditingSolution.Configuration.ConfirmDialog.AdCombineWarning;
            }
            return true;
        }

        /// <summary>
        /// Mirrors GetNeverShow setting by setting; a type added to one must be added to the other,
        /// or its choice will not survive. Unlisted types are ignored.
        /// </summary>
        public static void SaveNeverShow(QueryType type, bool value)
        {
            if (type == QueryType.DeleteAsset)
            {
                EditingSolution.Configuration.ConfirmDialog.DeleteAsset = value;
            }
            if (type == QueryType.TimelineSettingChanged)
            {
                EditingSolution.Configuration.ConfirmDialog.TimelineSettingChanged = value;
            }
            if (type == QueryType.ProjectSettingChanged)
            {
                EditingSolution.Configuration.ConfirmDialog.ProjectSettingChanged = value;
            }
            if (type == QueryType.TLSettingNotCompatible)
            {
                EditingSolution.Configuration.ConfirmDialog.TimelineSettingNotCompatible = value;
            }
            if (type == QueryType.PreviewFailed)
            {
                EditingSolution.Configuration.ConfirmDialog.PreviewFailed = value;
            }
            if (type == QueryType.AdvModeToExpressMode)
            {
                EditingSolution.Configuration.ConfirmDialog.EasyModeToAdvancedMode = value;
            }
            if (type == QueryType.OpenExpandWarnningInEasyMode)
            {
                EditingSolution.Configuration.ConfirmDialog.OpenExpandWarnningInEasyMode = value;
            }
            if (type == QueryType.OpenExpandWarnningInAdvancedMode)
            {
                EditingSolution.Configuration.ConfirmDialog.OpenExpandWarnningInAdvancedMode = value;
            }
            if (type == QueryType.BatteryWarning)
            {
                EditingSolution.Configuration.ConfirmDialog.BatteryWarning = value;
            }
            if (type == QueryType.MultiExport)
            {
                EditingSolution.Configuration.ConfirmDialog.MultiExport = value;
            }
            if (type == QueryType.MultiExportWarning)
            {
                EditingSolution.Configuration.ConfirmDialog.MultiExportWarning = value;
            }
            if(type == QueryType.AdCombineWarning)
            {
                EditingSolution.Configuration.ConfirmDialog.AdCombineWarning = value;
            }
        }
    }
}
