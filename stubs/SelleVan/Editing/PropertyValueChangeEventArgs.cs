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
            Parameter = parameter;
        }

        public ChangeStateAction State { get; private set; }

        public object EffectItem { get; private set; }

        public object Parameter { get; private set; }
    }
}
