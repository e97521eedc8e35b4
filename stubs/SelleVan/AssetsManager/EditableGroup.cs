// Stand-in for the asset manager's EditableGroup: a user group of assets (favourites, my effects) whose assets can be removed, undoably.

using SelleVan.Utilities.UndoRedo;

namespace SelleVan.AssetsManager
{
    public class EditableGroup : StaticGroup
    {
        public EditableGroup(string name, MediaTypes type)
            : base(name, type)
        {
        }

        public bool IsFavoritesGroup { get; private set; }

        public bool IsMyEffectGroup { get; private set; }

        /// <summary>
        /// The library's changes (rename, label, removal) are steps of the open edit item's history,
        /// the one the editor's Undo and Redo act on.
        /// </summary>
        public History UndoHistory
        {
            get
            {
                SelleVan.Editing.Interface.IEditItem item = SelleVan.Editing.EditingSolution.Manager.CurrentItem;
                return item != null ? item.History : null;
            }
        }

        /// <summary>
        /// Takes the asset out of the group; with withHistory the removal is recorded in the open
        /// undo step.
        /// </summary>
        public void RemoveAsset(Asset asset, bool withHistory)
        {
            int index = _assets.IndexOf(asset);
            if (index < 0)
            {
                return;
            }
            _assets.RemoveAt(index);
            if (withHistory)
            {
                History.Record(new DelegateUndoUnit(() => _assets.Insert(index, asset), () => _assets.Remove(asset)));
            }
        }
    }
}
