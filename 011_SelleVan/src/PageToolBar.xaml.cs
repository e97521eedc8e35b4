/*
 * Code-behind for a toolbar control that sends button clicks, and four shared commands (save, save
 * as, undo, redo), to whichever page MainWindow reports as current, but only if that page
 * implements IToolBarHelper. Other code changes button state in three ways: directly through
 * UpdateButton, through the static UpdateToolBarButton, which finds the toolbar on the
 * application's main window, or through HandleMessage, which turns integer message ids into button
 * ids and reads wParam and lParam as the show and enable flags. ResetButtons reloads every button
 * from the current page's defaults, and collapses the whole toolbar when the page has no helper.
 * When visibility changes, AdjustToolBarButtonSize measures the captions of the five edit buttons
 * and gives them one shared width that fits the available space.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Threading;


using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// PageToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class PageToolBar : UserControl
    {
        // Logical window message
        private const int WM_TOOLBAR_BUTTON_UNDO = 0xC98;
        /// <summary>
        /// The message ids run in sequence from the undo value. HandleMessage accepts only these
        /// twelve, and FromWindowMessage maps each of them to exactly one ToolBarButtonId.
        /// </summary>
        private const int WM_TOOLBAR_BUTTON_REDO = 0xC99;
        private const int WM_TOOLBAR_BUTTON_SAVE = 0xC9A;
        private const int WM_TOOLBAR_BUTTON_SAVEAS = 0xC9B;
        private const int WM_TOOLBAR_BUTTON_NEXT = 0xC9C;
        private const int WM_TOOLBAR_BUTTON_BACK = 0xC9D;
        private const int WM_TOOLBAR_BUTTON_EXPORT = 0xC9E;
        private const int WM_TOOLBAR_BUTTON_ABORT = 0xC9F;
        private const int WM_TOOLBAR_BUTTON_BURN = 0xCA0;
        private const int WM_TOOLBAR_BUTTON_WRITE = 0xCA1;
        private const int WM_TOOLBAR_BUTTON_START_EXPORT = 0xCA2;
        private const int WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT = 0xCA3;
        public PageToolBar()
        {
            InitializeComponent();
            // Registering the commands is put off until Loaded. Each time the handler runs, it
            // registers again under the same GetHashCode key.
            this.Loaded += PageToolBar_Loaded;
            
        }

        void PageToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Each shared command gets a DelegateCommand keyed by this control's hash code.
            // Running it calls the matching click handler with null for both arguments, which
            // works because the handlers read neither argument. CanExecute returns true, so
            // whether anything happens depends only on whether the current page implements
            // IToolBarHelper at that moment.
            PageToolBarCommands.SaveCommand.RegisterOnlyCommand(GetHashCode(),
                new DelegateCommand<object>((param) =>
                {
                    SaveButton_Click(null,null);
                }, (param) =>
                {
                    return true;
                }));
            PageToolBarCommands.SaveAsCommand.RegisterOnlyCommand(GetHashCode(),
                new DelegateCommand<object>((param) =>
                {
                    SaveAsButton_Click(null,null);
                }, (param) =>
                {                    
                    return true;
                }));
            PageToolBarCommands.UndoCommand.RegisterOnlyCommand(GetHashCode(),
                new DelegateCommand<object>((param) =>
                {
                    UndoButton_Click(null,null);
                }, (param) =>
                {                    
                    return true;
                }));
            PageToolBarCommands.RedoCommand.RegisterOnlyCommand(GetHashCode(),
                new DelegateCommand<object>((param) =>
                {
                    RedoButton_Click(null,null);
                }, (param) =>
                {                    
                    return true;
                }));
        }

        #region Toolbar buttons

        /// <summary>
        /// The page is looked up again on every access, so a click goes to the page that is current
        /// when it happens, not one captured earlier. The as casts below turn a null result, or a
        /// page without IToolBarHelper, into null, and the click is then dropped.
        /// </summary>
        private UIElement CurrentPage
        {
            get { return MainWindow.GetPage(MainWindow.GetCurrPage()); }
        }

        #region Toolbar buttons
        /// <summary>
        /// Every click handler follows this pattern: find the current page and, if it implements
        /// IToolBarHelper, pass it the matching ToolBarButtonId. Otherwise the click is silently
        /// ignored.
        /// </summary>
        void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Export);
            }
        }

        /// <summary>
        /// Also reached through PageToolBarCommands.SaveCommand, which passes null as sender and
        /// args.
        /// </summary>
        void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Save);
            }
        }

        void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.SaveAs);
            }
        }

        /// <summary>
        /// Also reached through PageToolBarCommands.UndoCommand, as Redo is through RedoCommand.
        /// </summary>
        void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Undo);
            }
        }

        void RedoButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Redo);
            }
        }

        void BackButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Back);
            }
        }

        void NextButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Next);
            }
        }

        void BurnButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Burn);
            }
        }

        void WriteButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Write);
            }
        }

        void AbortButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.Abort);
            }
        }

        void StartExportButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.StartExport);
            }
        }

        void DiscFormatButton_Click(object sender, RoutedEventArgs e)
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                toolBarHelper.DoButtonClick(ToolBarButtonId.DiscFormat);
            }
        }
        #endregion

        #endregion

        #region Public methods
        /// <summary>
        /// Sets one button to Visible or Collapsed (never Hidden) and sets its enabled state. Only
        /// the five edit buttons (Export, Save, SaveAs, Undo, Redo) can trigger a width
        /// recalculation, and only when their visibility really changed, because those are the only
        /// buttons AdjustToolBarButtonSize measures.
        /// </summary>
        internal void UpdateButton(ToolBarButtonId buttonId, bool isShow, bool isEnable)
        {
            bool needAdjustSize = false;
            // This starting value is only a placeholder; each branch that uses oldVisibility
            // overwrites it first.
            Visibility oldVisibility = System.Windows.Visibility.Visible;
            switch (buttonId)
            {
                case ToolBarButtonId.Export:
                    oldVisibility = ExportButton.Visibility;
                    ExportButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    ExportButton.IsEnabled = isEnable;
                    // Example: hiding a visible Save button turns Visible into Collapsed, so the
                    // other edit buttons are resized. A second call with the same flags leaves
                    // needAdjustSize false and skips the resize.
                    if (ExportButton.Visibility != oldVisibility)
                    {
                        needAdjustSize = true;
                    }
                    break;
                case ToolBarButtonId.Save:
                    oldVisibility = SaveButton.Visibility;
                    SaveButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    SaveButton.IsEnabled = isEnable;
                    if (SaveButton.Visibility != oldVisibility)
                    {
                        needAdjustSize = true;
                    }
                    break;
                case ToolBarButtonId.SaveAs:
                    oldVisibility = SaveAsButton.Visibility;
                    SaveAsButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    SaveAsButton.IsEnabled = isEnable;
                    if (SaveAsButton.Visibility != oldVisibility)
                    {
                        needAdjustSize = true;
                    }
                    break;
                case ToolBarButtonId.Undo:
                    oldVisibility = UndoButton.Visibility;
                    UndoButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    UndoButton.IsEnabled = isEnable;
                    if (UndoButton.Visibility != oldVisibility)
                    {
                        needAdjustSize = true;
                    }
                    break;
                case ToolBarButtonId.Redo:
                    oldVisibility = RedoButton.Visibility;
                    RedoButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    RedoButton.IsEnabled = isEnable;
                    if (RedoButton.Visibility != oldVisibility)
                    {
                        needAdjustSize = true;
                    }
                    break;
                // Next, Back, Burn, Write, Abort, StartExport and DiscFormat are not part of the
                // width calculation, so changing their visibility never resizes anything.
                case ToolBarButtonId.Next:
                    NextButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    NextButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.Back:
                    BackButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    BackButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.Burn:
                    BurnButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    BurnButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.Write:
                    WriteButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    WriteButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.Abort:
                    AbortButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    AbortButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.StartExport:
                    StartExportButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    StartExportButton.IsEnabled = isEnable;
                    break;
                case ToolBarButtonId.DiscFormat:
                    DiscFormatButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    DiscFormatButton.IsEnabled = isEnable;
                    break;
                // Ids not listed above change nothing.
                default:
                    break;
            }

            if (needAdjustSize)
            {
                // Uses the control's current ActualWidth, the same width the right-area size
                // handler uses.
                AdjustToolBarButtonSize(ActualWidth);
            }
        }

        /// <summary>
        /// Sets every button from the current page's defaults, calling GetButtonDefaultStatus once
        /// per id. Unlike UpdateButton, it does not compare against the old visibility and always
        /// resizes at the end. If the page has no IToolBarHelper, the whole toolbar is collapsed
        /// and each button keeps its previous state.
        /// </summary>
        internal void ResetButtons()
        {
            IToolBarHelper toolBarHelper = CurrentPage as IToolBarHelper;
            if (toolBarHelper != null)
            {
                // An earlier reset on a page without the helper may have collapsed the toolbar, so
                // it is made visible again before the buttons are set.
                this.Visibility = System.Windows.Visibility.Visible;
                bool isShow = false;
                bool isEnable = false;
                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Export, out isShow, out isEnable);
                ExportButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                ExportButton.IsEnabled = isEnable;
                
                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Save, out isShow, out isEnable);
                SaveButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                SaveButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.SaveAs, out isShow, out isEnable);
                SaveAsButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                SaveAsButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Undo, out isShow, out isEnable);
                UndoButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                UndoButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Redo, out isShow, out isEnable);
                RedoButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                RedoButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Back, out isShow, out isEnable);
                BackButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                BackButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Next, out isShow, out isEnable);
                NextButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                NextButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Burn, out isShow, out isEnable);
                BurnButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                BurnButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Write, out isShow, out isEnable);
                WriteButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                WriteButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.Abort, out isShow, out isEnable);
                AbortButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                AbortButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.StartExport, out isShow, out isEnable);
                StartExportButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                StartExportButton.IsEnabled = isEnable;

                toolBarHelper.GetButtonDefaultStatus(ToolBarButtonId.DiscFormat, out isShow, out isEnable);
                DiscFormatButton.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                DiscFormatButton.IsEnabled = isEnable;
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
            // This runs in both branches. ActualWidth is the value from the last layout pass, so
            // it does not yet reflect the visibility changes made just above. Collapsing the
            // toolbar does not change the buttons' own Visibility, so the edit buttons are still
            // measured.
            AdjustToolBarButtonSize(ActualWidth);
        }
        #endregion 
        #region Window message handle
        /// <summary>
        /// Only the twelve toolbar message ids are handled; any other msg is ignored. wParam
        /// carries the show flag and lParam the enable flag, and any non-zero value means true.
        /// Example: msg 0xC9A with wParam 1 and lParam 0 shows the Save button but disables it.
        /// </summary>
        public void HandleMessage(int msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case WM_TOOLBAR_BUTTON_UNDO:
                case WM_TOOLBAR_BUTTON_REDO:
                case WM_TOOLBAR_BUTTON_SAVE:
                case WM_TOOLBAR_BUTTON_SAVEAS:
                case WM_TOOLBAR_BUTTON_NEXT:
                case WM_TOOLBAR_BUTTON_BACK:
                case WM_TOOLBAR_BUTTON_EXPORT:
                case WM_TOOLBAR_BUTTON_ABORT:
                case WM_TOOLBAR_BUTTON_BURN:
                case WM_TOOLBAR_BUTTON_WRITE:
                case WM_TOOLBAR_BUTTON_START_EXPORT:
                case WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT:
                    {
                        UpdateButton(FromWindowMessage(msg), wParam == IntPtr.Zero ? false : true, lParam == IntPtr.Zero ? false : true);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Static entry point for code that holds no reference to the toolbar. It reads
        /// Application.Current.MainWindow and changes controls, so it must run on the UI thread. If
        /// the main window is not a MainWindow, the call does nothing.
        /// </summary>
        internal static void UpdateToolBarButton(ToolBarButtonId buttonId, bool isShow, bool isEnable)
        {
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                mainWindow.ToolBarButtons.UpdateButton(buttonId, isShow, isEnable);
            }
        }

        /// <summary>
        /// Any value other than the twelve known ids falls back to Undo. HandleMessage filters
        /// first, so it only ever passes ids that have a real mapping here.
        /// </summary>
        public ToolBarButtonId FromWindowMessage(int msg)
        {
            switch (msg)
            {
                case WM_TOOLBAR_BUTTON_UNDO:
                    return ToolBarButtonId.Undo;
                case WM_TOOLBAR_BUTTON_REDO:
                    return ToolBarButtonId.Redo;
                case WM_TOOLBAR_BUTTON_SAVE:
                    return ToolBarButtonId.Save;
                case WM_TOOLBAR_BUTTON_SAVEAS:
                    return ToolBarButtonId.SaveAs;
                case WM_TOOLBAR_BUTTON_EXPORT:
                    return ToolBarButtonId.Export;
                case WM_TOOLBAR_BUTTON_BACK:
                    return ToolBarButtonId.Back;
                case WM_TOOLBAR_BUTTON_NEXT:
                    return ToolBarButtonId.Next;
                case WM_TOOLBAR_BUTTON_BURN:
                    return ToolBarButtonId.Burn;
                case WM_TOOLBAR_BUTTON_WRITE:
                    return ToolBarButtonId.Write;
                case WM_TOOLBAR_BUTTON_START_EXPORT:
                    return ToolBarButtonId.StartExport;
                case WM_TOOLBAR_BUTTON_ABORT:
                    return ToolBarButtonId.Abort;
                case WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT:
                    return ToolBarButtonId.DiscFormat;
                default:
                    return ToolBarButtonId.Undo;
            }
        }
        #endregion
        #region Resize buttons width for multilanguage UI
        /// <summary>
        /// Raises maxDesiredSize to the widest caption seen so far and counts the visible buttons.
        /// Buttons that are Hidden or Collapsed are skipped. The measured width covers the text
        /// alone, with no padding or image, so the caller adds a fixed allowance. Content is
        /// expected to be a string caption, because the as cast gives null for anything else.
        /// </summary>
        void CheckButtonDesiredSize(ImageButton btn, Typeface typeface, ref double maxDesiredSize, ref int btnCount)
        {
            if (btn.Visibility == System.Windows.Visibility.Visible)
            {
                maxDesiredSize = Math.Max(maxDesiredSize, new FormattedText(
                            btn.Content as string,
                            Thread.CurrentThread.CurrentCulture,
                            btn.FlowDirection,
                            typeface,
                            btn.FontSize, btn.Foreground).Width);
                btnCount++;
            }
        }
        /// <summary>
        /// Uses the new width from the event arguments, because ActualWidth may not show it yet
        /// inside this handler.
        /// </summary>
        void ToolBarSizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustToolBarButtonSize(e.NewSize.Width);
        }

        /// <summary>
        /// Gives all visible edit buttons one common width. That width is the widest caption plus
        /// 65, capped at 160. When the buttons plus twice the right area are wider than winWidth,
        /// the width shrinks to fit, and any result below 100 snaps to 58. Buttons that are not
        /// visible keep their old Width.
        /// </summary>
        private void AdjustToolBarButtonSize(double winWidth)
        {
            // Every caption is measured with the Export button's font settings, so the result is
            // exact only when all five buttons share that font.
            Typeface typeface = new Typeface(ExportButton.FontFamily, ExportButton.FontStyle,
                   ExportButton.FontWeight, ExportButton.FontStretch);

            double maxDesiredSize = 0;
            int btnCount = 0;

            // Find the widest button and how many buttons are visible
            CheckButtonDesiredSize(ExportButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(SaveButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(SaveAsButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(UndoButton, typeface, ref maxDesiredSize, ref btnCount);
            CheckButtonDesiredSize(RedoButton, typeface, ref maxDesiredSize, ref btnCount);

            // With no visible edit button there is nothing to size. Returning here also avoids a
            // division by zero in the shrink formula below.
            if (btnCount == 0)
            {
                return;
            }

            // One Chinese character differs from one English character, so add size
            maxDesiredSize += 65;

            // Example: a 120-wide caption gives 185, which is capped to 160. A 40-wide caption
            // gives 105 and is kept.
            if (maxDesiredSize > 160)
            {
                // We have a resonalbe size limit for buttons width
                maxDesiredSize = 160;
            }

            // Calcucate ideal size based on the number of buttons and the widest button     
            double idealSize = maxDesiredSize * btnCount - 2 * (btnCount - 1);

            // Calculate the actual size of the toolbar button part
            double actualSize = ToolbarRightArea.ActualWidth * 2; // Left area + right area

            // This indicates the window is narrow, need to resize the buttons width
            if (idealSize + actualSize > winWidth)
            {
                // Neighbouring buttons are counted as overlapping by 2 units, which is why
                // idealSize subtracts 2*(btnCount-1) and this line adds it back. Example: three
                // visible buttons whose widest caption is 70 get 135 each, so idealSize is 135*3-4
                // = 401. With a right area of 100 (actualSize 200) and winWidth 500, 601 > 500, so
                // the width becomes (500-200+4)/3 ≈ 101.3.
                maxDesiredSize = (winWidth - actualSize + 2 * (btnCount - 1)) / btnCount;
                // A computed width below 100 is replaced by a fixed 58, not kept as it is. In the
                // example above, winWidth 450 gives (450-200+4)/3 ≈ 84.7, which becomes 58, and a
                // negative result also becomes 58. No further check follows.
                if (maxDesiredSize < 100)
                {
                    maxDesiredSize = 58;
                }
            }
            // Only visible buttons take the new width, so a button shown later keeps its old Width
            // until the next recalculation.
            if (ExportButton.Visibility == System.Windows.Visibility.Visible)
            {
                ExportButton.Width = maxDesiredSize;
            }
            if (SaveButton.Visibility == System.Windows.Visibility.Visible)
            {
                SaveButton.Width = maxDesiredSize;
            }
            if (SaveAsButton.Visibility == System.Windows.Visibility.Visible)
            {
                SaveAsButton.Width = maxDesiredSize;
            }
            if (UndoButton.Visibility == System.Windows.Visibility.Visible)
            {
                UndoButton.Width = maxDesiredSize;
            }
            if (RedoButton.Visibility == System.Windows.Visibility.Visible)
            {
                RedoButton.Width = maxDesiredSize;
            }
        }

        /// <summary>
        /// The right area's width goes into actualSize, so when it changes the buttons are
        /// recomputed against the whole control's current ActualWidth.
        /// </summary>
        void ToolbarRightArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustToolBarButtonSize(ActualWidth);
        }

        #endregion
    }

    /// <summary>
    /// Static composite commands shared by the whole application, so any code can trigger save,
    /// save as, undo or redo without a reference to the toolbar. Each toolbar instance adds its own
    /// DelegateCommand to them on Loaded, keyed by its hash code.
    /// </summary>
    public static class PageToolBarCommands
    {
        /// <summary>
        /// Being static readonly, these instances are created once and live as long as the
        /// application domain.
        /// </summary>
        public static readonly CompositeCommand SaveCommand = new CompositeCommand();
        public static readonly CompositeCommand SaveAsCommand = new CompositeCommand();
        public static readonly CompositeCommand UndoCommand = new CompositeCommand();
        public static readonly CompositeCommand RedoCommand = new CompositeCommand();
    }
}
