// Stand-in for the editing engine's PropertyActionEventArgs: the property panel is asked to act on an item (the parameter).

using System;

namespace SelleVan.Editing
{
    public class PropertyActionEventArgs : EventArgs
    {
        public PropertyActionEventArgs(PropertyAction propertyAction, object parameter)
        {
            PropertyAction = propertyAction;
            Parameter = parameter;
        }

        public PropertyAction PropertyAction { get; private set; }

        /// <summary>
        /// The item the action is about.
        /// </summary>
        public object Parameter { get; private set; }
    }
}
