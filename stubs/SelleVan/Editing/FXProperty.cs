// Stand-in for the editing engine's FXProperty: a named effect property (an NVCommon DataModel that raises its changes); a change of its value is recorded in the open undo step.

using System;
using System.Reflection;
using SelleVan.Common;
using SelleVan.Utilities.UndoRedo;

namespace SelleVan.Editing
{
    public class FXProperty : DataModel
    {
        public string Name { get; set; }

        public string InternalName { get; set; }

        public FXPropertyType Type { get; set; }

        /// <summary>
        /// A copy with the same values and no listeners.
        /// </summary>
        public FXProperty Clone()
        {
            FXProperty copy = (FXProperty)MemberwiseClone();
            FieldInfo listeners = typeof(DataModel).GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic);
            if (listeners != null)
            {
                listeners.SetValue(copy, null);
            }
            return copy;
        }

        /// <summary>
        /// Records a change of a value in the step open in the undo history: undo sets the old value
        /// again, redo the new one. An unchanged value records nothing.
        /// </summary>
        protected static void RecordChange<T>(T oldValue, T newValue, Action<T> set)
        {
            if (!Equals(oldValue, newValue))
            {
                History.Record(new DelegateUndoUnit(() => set(oldValue), () => set(newValue)));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }
    }
}
