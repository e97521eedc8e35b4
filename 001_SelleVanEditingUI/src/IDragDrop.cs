using System.Windows;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Drag and drop handling of a movie view (easy mode or timeline).
    /// </summary>
    public interface IDragDrop
    {
        void OnDragEnter(DragEventArgs e);

        void OnDragOver(DragEventArgs e);

        void OnDragLeave(DragEventArgs e);

        void OnDrop(DragEventArgs e);
    }
}
