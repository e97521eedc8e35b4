/*
 * Window, owned by the application's main window, that asks how a slideshow should be fitted to
 * its music. Each of the three option buttons stores its FitSlideshowMode in Mode, sets
 * DialogResult to true and closes the window. The caller therefore reads Mode after a true result.
 */
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for FitSlideshowToMusicSelectionDlg.xaml
    /// </summary>
    public partial class FitSlideshowToMusicSelectionDlg : ToolWindow
    {
        public FitSlideshowToMusicSelectionDlg()
        {
            InitializeComponent();
            Owner = AppSolution.MainWindow;
        }

        /// <summary>
        /// On load, gives the warning and all three options the rendered width of the widest option
        /// so they line up. The null checks cover the named elements, and a zero width (nothing
        /// measured yet) leaves the layout unchanged.
        /// </summary>
        private void FitSlideshowToMusicSelectionDialog_Loader(object sender, RoutedEventArgs e)
        {
            if (FitSlideshowToMusicSelectionWarnning != null &&
                CutOffSelection != null &&
                ReduceDurationSelection != null &&
                FitMusicSelection != null)
            {
                double width = System.Math.Max(System.Math.Max(CutOffSelection.ActualWidth, ReduceDurationSelection.ActualWidth), FitMusicSelection.ActualWidth);
                if (width > 0)
                {
                    FitSlideshowToMusicSelectionWarnning.Width = CutOffSelection.Width =
                        ReduceDurationSelection.Width = FitMusicSelection.Width = width;
                }
            }
        }

        public FitSlideshowMode Mode { get; set; }

        private void CutOffSelection_Click(object sender, RoutedEventArgs e)
        {
            Mode = FitSlideshowMode.CutOff;
            DialogResult = true;
            Close();
        }

        private void ReduceDurationSelection_Click(object sender, RoutedEventArgs e)
        {
            Mode = FitSlideshowMode.ReduceDuration;
            DialogResult = true;
            Close();
        }

        private void FitMusicSelection_Click(object sender, RoutedEventArgs e)
        {
            Mode = FitSlideshowMode.FitMusic;
            DialogResult = true;
            Close();
        }
    }
}
