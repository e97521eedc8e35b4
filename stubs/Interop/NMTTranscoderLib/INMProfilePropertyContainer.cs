// Stand-in for the NMTTranscoder COM type library: the property container of an encoding profile (value, support, allowed values of each property).
namespace NMTTranscoderLib
{
    public interface INMProfilePropertyContainer
    {
        bool get_IsPropertySupported(string propertyName);
        bool get_IsPropertyReadOnly(string propertyName);
        object get_PropertyValue(string propertyName);
        void set_PropertyValue(string propertyName, object value);
        INMProfilePropertyValues get_CurrentValues(string propertyName);
    }
}
