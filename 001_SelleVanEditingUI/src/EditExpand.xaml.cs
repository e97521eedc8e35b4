/*
 * Keeps a shadow scroll viewer vertically aligned with the expand track list. After the control
 * loads, it looks up the named track container and the shadow viewer, then copies every vertical
 * scroll of the inner track view onto the shadow viewer.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// EditExpand.xaml 的交互逻辑
    /// </summary>
    public partial class EditExpand : UserControl
    {
        private ScrollViewer shadowContainer;
        public EditExpand()
        {
            InitializeComponent();

            this.Loaded += EditExpand_Loaded;
        }

        void EditExpand_Loaded(object sender, RoutedEventArgs e)
        {
            var trackContainer = this.FindName("ExpandTrackContainer") as FrameworkElement;
            shadowContainer = this.FindName("ShadowContainer") as ScrollViewer;
            if (trackContainer != null)
            {
                // If the container or its inner scroll view is not found, no handler is attached
                // and the shadow viewer never follows the track list.
                var tracksView = trackContainer.FindChildByName("ExpandScrollView") as ScrollViewer;
                if (tracksView != null)
                {
                    tracksView.ScrollChanged += shadowScrollViewer_ScrollChanged;
                }
            }


        }

        void shadowScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (shadowContainer != null)
            {
                // Only the vertical offset is copied, so horizontal scrolling of the track view is
                // not reflected in the shadow viewer.
                this.shadowContainer.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }
    }
}
