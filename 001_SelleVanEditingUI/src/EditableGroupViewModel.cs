/*
 * A static group whose contents the user can change. It removes assets inside an undo unit, asking
 * for confirmation when an asset is still referenced, and reports whether the model is the
 * favourites or my-effect group. While something is dragged over it, it marks the drop as valid
 * only for assets whose type shares a bit with the group's Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelleVan.AssetsManager;
using SelleVan.Common;
using System.Windows;
using SelleVan.Assets.Interface;

namespace SelleVan.EditingUI
{
    public class EditableGroupViewModel : StaticGroupViewModel
    {
        public EditableGroupViewModel(EditableGroup group, TreeViewItemViewModel parent)
            : base(group, parent)
        {

        }

        /// <summary>
        /// Only an asset that belongs to this group is removed. An asset with ReferenceCount &gt; 0
        /// needs user confirmation, and cancelling leaves everything unchanged. A confirmed
        /// removal's undo unit also carries EditingViewSolution.OnTimelineChanged, because other
        /// places still use the asset. With no History the asset is removed without an undo unit.
        /// </summary>
        public void RemoveAsset(Asset asset)
        {
            if (asset != null && _model.ReadOnlyAssets.Contains(asset))
            {
                Boolean isConfirmed = false;
                if (asset.ReferenceCount > 0)
                {
                    isConfirmed = true;
                    if (!AssetPaletteHelper.QueryAssetDelete())
                        return;
                }

                if (History != null)
                {
                    if (!isConfirmed)
                    {
                        History.Start("UndoUnit_DeleteAsset");
                    }
                    else
                    {
                        History.Start("UndoUnit_DeleteAsset",
                            new Action(EditingViewSolution.OnTimelineChanged));
                    }
                }
                AssetPaletteHelper.RemoveAssets(_model as EditableGroup, new List<Asset> { asset });

                if (History != null)
                    History.Commit();
            }
        }

        public override Boolean IsFavoritesGroup
        {
            get { return (_model as EditableGroup).IsFavoritesGroup; }
        }

        public override Boolean IsMyEffectGroup
        {
            get { return (_model as EditableGroup).IsMyEffectGroup; }
        }

     
		    public override void OnDragEnter(object sender, DragEventArgs e)
        {
            if (!ValidateDragSource(e.Data))
            {
                IsValidDropObjects = false;
                return;
            }
            IsValidDropObjects = true;
        }

        /// <summary>
        /// Only the first dragged asset is checked, so a mixed drag is judged by its first item.
        /// </summary>
        private bool ValidateDragSource(IDataObject data)
        {
            if (data.GetDataPresent(typeof(DragAssets)))
            {
                DragAssets da = data.GetData(typeof(DragAssets)) as DragAssets;
                if (da.Assets.Count > 0)
                {
                    AssetId aid = da.Assets[0];
                    // The group's type and the asset's type are compared as bit flags. For
                    // example, a group type of 6 (binary 110) and an asset type of 2 (binary 010)
                    // give 2, so the drop is accepted; an asset type of 1 gives 0 and is rejected.
                    if (((int)base.Type & (int)aid.Type) > 0)
                        return true;
                }
            }
            return false;
        }


        protected override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);
        }
    }
}
