// Stand-in for the editing engine's PropertyValueChangeEventArgs: an effect property change started, goes on or ended.

using System;

namespace SelleVan.Editing
{
    public class PropertyValueChangeEventArgs : EventArgs
    {
        public PropertyValueChangeEventArgs(ChangeStateAction state, object effectItem, object parameter)
        {
            State = state;
            EffectItem = effectItem;
        }

        public ChangeStateAction State { get; private set; }

        public object EffectItem { get; private set; }
    }
}
