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

        /// <summary>
        /// A preview item's view hands itself to the item's LoadedCommand (which makes the item's
        /// event helper, used by the hit test), and to its UnLoadedCommand when it goes. The item is
        /// kept from the load: a removed view has lost its DataContext by the time it unloads.
        /// </summary>
        private void PreviewItem_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement view = (FrameworkElement)sender;
            ItemPreviewViewModel item = view.DataContext as ItemPreviewViewModel;
            if (item != null)
            {
                item.LoadedCommand.Execute(view);
                RoutedEventHandler unloaded = null;
                unloaded = delegate
                {
                    view.Unloaded -= unloaded;
                    item.UnLoadedCommand.Execute(view);
                };
                view.Unloaded += unloaded;
            }
        }
    }
}
