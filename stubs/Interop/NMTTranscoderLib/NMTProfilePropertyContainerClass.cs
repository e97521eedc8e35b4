// Stand-in for the NMTTranscoder COM property container of a profile: keeps the values written to it; a property not written yet has no value to read.
namespace NMTTranscoderLib
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class NMTProfilePropertyContainerClass : INMProfilePropertyContainer
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool get_IsPropertySupported(string propertyName)
        {
            return true;
        }

        public bool get_IsPropertyReadOnly(string propertyName)
        {
            return false;
        }

        public object get_PropertyValue(string propertyName)
        {
            object value;
            if (!_values.TryGetValue(propertyName, out value))
            {
                throw new COMException("The profile holds no value for " + propertyName + ".", E_FAIL);
            }
            return value;
        }

        public void set_PropertyValue(string propertyName, object value)
        {
            _values[propertyName] = value;
        }

        public INMProfilePropertyValues get_CurrentValues(string propertyName)
        {
            return new NMTProfilePropertyValuesClass();
        }
    }
}
