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
        /// A view holding the preview, tilt-shift overlays and item layers; there is no code-behind
        /// logic.
        /// </summary>
        public PlaybackPanel()
        {
            this.InitializeComponent();
        }
    }
}
