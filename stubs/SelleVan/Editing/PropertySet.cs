// Stand-in for the editing engine's PropertySet: the effect properties of an effect, title or transition in order.

using System.Collections.Generic;

namespace SelleVan.Editing
{
    public class PropertySet
    {
        private readonly List<FXProperty> _properties = new List<FXProperty>();

        public IList<FXProperty> Properties
        {
            get { return _properties; }
        }
    }
}
