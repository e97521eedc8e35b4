using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Starts dragging an effect, title or transition out of the effect palette: the dragged
    /// element's asset goes along as DragAssets.
    /// </summary>
    public class EffectsDragBeginHandler : IDragBeginHandler
    {
        private FrameworkElement _dragControl;

        /// <summary>
        /// The palette shows no adorner while dragging; the cursor tells the drop.
        /// </summary>
        public DragAdorner DragAdorner
        {
            get { return null; }
        }

        public Point GetRelativeOffset(ref bool isVisible)
        {
            isVisible = false;
            return new Point();
        }

        public void OnDragBegin(DragBeginEventArgs e)
        {
            _dragControl = e.DragSource as FrameworkElement;
            AssetViewModel asset = _dragControl == null ? null : _dragControl.DataContext as AssetViewModel;
            if (asset == null || asset.Model == null)
            {
                return;
            }
            DataObject dataObj = new DataObject(typeof(DragAssets),
                new DragAssets(asset, new List<Assets.Interface.AssetId>() { asset.Model.AssetID }));
            DragDrop.DoDragDrop(_dragControl, dataObj, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }

        public void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            Mouse.SetCursor(e.Effects == DragDropEffects.None ? Cursors.No : Cursors.Hand);
            e.Handled = true;
        }
    }
}
