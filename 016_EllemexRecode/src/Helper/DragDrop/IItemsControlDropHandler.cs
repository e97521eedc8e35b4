using System.Windows;

namespace Ellemex.Recode.Helper.DragDrop
{
    /// <summary>
    /// Takes drops on an items control: says which effect a drop would have and handles it at the
    /// insertion index.
    /// </summary>
    public interface IItemsControlDropHandler
    {
        DataTemplate DataTemplate { get; set; }
        DragDropEffects OnQueryDragDropEffects(IDataObject data);
        void OnDrop(IDataObject data, int insertionIndex);
    }
}
