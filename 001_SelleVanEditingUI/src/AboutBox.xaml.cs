using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SelleVan.NVResources;
using SelleVan.Utilities;
using SelleVan.Common;
using System.Diagnostics;
using System.Text;
using System.Windows.Input;



namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox :  Window
    {
        #region Properties
        public string VersionText
        {
            get
            {
                // Joins the localized version label and the solution's version number with one
                // space between them.
                return new StringBuilder().Append(Strings.GetString("Ellemex.Global.Version"))
                                          .Append(" ")
                                          .Append(EllemexSolution.Instance.NVVersion)
                                          .ToString();
            }
        }

        public string TradeMark
        {
            get
            {
                return EllemexSolution.Instance.TradeMark;
            }
        }

        public string Copyright
        {
            get
            {
                return new StringBuilder().Append(EllemexSolution.Instance.Copyright)
                                          .Append(" ")
                                          .Append(EllemexSolution.Instance.CompanyAddress)
                                          .Replace("\n", " ")
                                          .Append(".")
                                          .ToString();
            }
        }
        #endregion

        #region Construction
        public AboutBox()
        {
            InitializeComponent();
            DataContext = this;

            // FindResource searches upward from the text box and throws if no resource with this
            // key exists, so the storyboard must be declared in the text box or one of its
            // ancestors.
            applicationDefinitionStoryboard = (Storyboard)ApplicationDefinitionTextbox.FindResource("ApplicationDefinitionStoryboard");

            this.KeyUp += new KeyEventHandler(AboutBox_KeyUp);
        }
        #endregion

        #region Private Methods
        #region Event Handlers
        private void AboutBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Hyperlink_clicked event handler.
        /// </summary>
        /// <param name="sender">the sender of the event, currently not used here</param>
        /// <param name="e">arguments of the event, currently not used here</param>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Dispatcher.Invoke runs the delegate synchronously on the window's UI thread, where
            // this handler is already running.
            this.Dispatcher.Invoke(
                new Action(
                    delegate()
                    {
                        try
                        {
                            // Starting the address with the shell's default handler can throw
                            // Win32Exception, for example when no handler is registered; that case
                            // is traced and the click otherwise does nothing.
                            Process.Start("http://www.vendor.example");
                        }
                        catch (Win32Exception ex)
                        {
                            NVTrace.ExceptionOutput(ex);
                        }
                    }
                    )
                );
        }
        #endregion

        #region Help Methods
        private void UpdateAnimation()
        {
            // Any earlier run is paused and rewound to its start before being reconfigured, so the
            // old scroll offset does not remain on screen.
            if (storyboardRuns)
            {
                applicationDefinitionStoryboard.Pause(this);
                applicationDefinitionStoryboard.Seek(this, TimeSpan.FromSeconds(0.0), TimeSeekOrigin.BeginTime);
                storyboardRuns = false;
            }

            double textHeight = ApplicationDefinitionTextbox.ActualHeight;
            double viewportHeight = ApplicationDefinitionCanvas.ActualHeight;

            this.ApplicationDefinitionContainer.Visibility = string.IsNullOrEmpty(ApplicationDefinitionTextbox.Text)
                                                           ? Visibility.Hidden
                                                           : Visibility.Visible;

            // There is nothing to scroll when the canvas has no height yet or the text fits, so
            // the storyboard stays stopped at its start.
            if (viewportHeight <= 0.0 || textHeight <= viewportHeight)
            {
                return;
            }

            // configures animation
            DoubleAnimation scrollVertically = (DoubleAnimation)applicationDefinitionStoryboard.Children[0];
            // The casts require the storyboard to hold at least two DoubleAnimation children in
            // this order: the scroll-out first, then the re-entry.
            DoubleAnimation appearBackVertically = (DoubleAnimation)applicationDefinitionStoryboard.Children[1];

            // duration of each line to scroll
            double lineScrollDuration = 1.2;
            double linesCount = ApplicationDefinitionTextbox.LineCount;
            // For example, 10 lines give 12 s; with a text height of 300 and a viewport of 100,
            // the text moves from 0 to -300 between 4 s and 16 s.
            double animationDuration = linesCount * lineScrollDuration;

            scrollVertically.BeginTime = TimeSpan.FromSeconds(4.0);
            scrollVertically.Duration = TimeSpan.FromSeconds(animationDuration);
            scrollVertically.From = 0.0;
            scrollVertically.To = -textHeight;

            // Continuing the example, 100 / 300 * 12 gives 4 s, so the text slides in from 100
            // down to 0 between 16 s and 20 s, at the same speed as the scroll.
            double appearBackVnimationDuration = viewportHeight / textHeight * animationDuration;

            appearBackVertically.BeginTime = TimeSpan.FromSeconds(4.0 + animationDuration);
            appearBackVertically.Duration = TimeSpan.FromSeconds(appearBackVnimationDuration);
            appearBackVertically.From = viewportHeight;
            appearBackVertically.To = 0.0;

            // The storyboard is started as controllable so that the Pause and Seek calls on the
            // next update can act on this run.
            applicationDefinitionStoryboard.Begin(this, true);
            storyboardRuns = true;
        }

        private void ApplicationDefinitionTextbox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateAnimation();
        }
        #endregion

        #endregion

        private Storyboard applicationDefinitionStoryboard;
        private bool storyboardRuns = false;
    }
}
