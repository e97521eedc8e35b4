/*
 * Declares the handler contract: DragDropHelper calls Attach and Detach when the Handler attached
 * property changes, while the remaining members are drag, drag-over and drop callbacks that
 * receive the items above and below the drop position.
 */
using System.Windows.Controls;
using System.Windows;
namespace Ellemex.Recode.Helper.DragDrop
{
    public interface IDragDropHandler
    {
        void Attach(ItemsControl source);
        void Detach();

        bool ExecuteDragStart(object source, object dataItem);
        void PreviewDrop(object source, DragDropEffects effects, object data, object targetItem);
        void ExecutePreviewDrop(object source, DragDropEffects effects, object data, object aboveTargetItem, object belowTargetItem);
        void ExecuteDrop(object source, DragDropEffects effects, object data, object aboveTargetItem, object belowTargetItem);
        void ExecuteDragOver(object source, object data, object aboveTargetItem, object belowTargetItem);

        void onFeedbackStartedOverThis();
        void onFeedbackEndedOverThis();
    }
}
