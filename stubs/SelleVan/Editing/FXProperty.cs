// Stand-in for the editing engine's FXProperty: a named effect property (an NVCommon DataModel that raises its changes).

using System.Reflection;
using SelleVan.Common;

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

        protected void OnPropertyChanged(string propertyName)
        {
            NotifyPropertyChanged(propertyName);
        }
    }
}
