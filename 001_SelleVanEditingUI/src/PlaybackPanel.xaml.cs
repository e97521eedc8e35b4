namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// PlaybackPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PlaybackPanel : UserControl
    {
        /// <summary>
        /// A view holding the preview, tilt-shift overlays and item layers. Once loaded it hands its
        /// player and itself to the preview view model it shows.
        /// </summary>
        public PlaybackPanel()
        {
            this.InitializeComponent();
            this.Loaded += this.PlaybackPanel_Loaded;
        }

        private void PlaybackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            PreviewViewModel viewModel = this.DataContext as PreviewViewModel;
            if (viewModel != null)
            {
                viewModel.BGRendering = this.SamplePlayer.Child as SelleVan.Common.IBackgroundRender;
                viewModel.AttachView(this.PreviewWindow, this);
            }
        }
    }
}
