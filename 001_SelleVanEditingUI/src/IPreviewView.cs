using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The preview panel as the rest of the editor sees it: its main player and its selection of
    /// items in the preview.
    /// </summary>
    public interface IPreviewView
    {
        PreviewViewModel MainPlayback { get; }

        /// <summary>
        /// Background rendering of the main player, or null when its player renders none.
        /// </summary>
        IBackgroundRender BGRendering { get; }

        void ClearPreviewSelection();
    }
}
