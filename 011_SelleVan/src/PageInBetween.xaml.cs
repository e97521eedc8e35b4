/*
 * Switches the page grid between a centred layout with side margins and a full-width layout as the
 * control is resized.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.Coaching;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageInBetween.xaml
    /// </summary>
    public partial class PageInBetween : UserControl
    {
        static readonly int DEFAULT_MENU_WIDTH = 520;
        
        public PageInBetween()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Above twice the 520-pixel menu width, Columns 2 and 3 are fixed at 520 and Columns 1 and
        /// 4 share the rest. For example, at 1200 px each margin gets 80. At 1040 px or less the
        /// margins collapse to 0 and the middle columns split the width equally.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > DEFAULT_MENU_WIDTH * 2)
            {
                Column1.Width = Column4.Width = new GridLength(1, GridUnitType.Star);
                Column2.Width = Column3.Width = new GridLength(DEFAULT_MENU_WIDTH, GridUnitType.Pixel);
            }
            else
            {
                Column1.Width = Column4.Width = new GridLength(0, GridUnitType.Pixel);
                Column2.Width = Column3.Width = new GridLength(1, GridUnitType.Star);
            }
        }
    }
}
