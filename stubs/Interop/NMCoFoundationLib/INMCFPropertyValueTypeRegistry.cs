// Stand-in for the NMCoFoundation COM value type registry: creates property values of a type.
namespace NMCoFoundationLib
{
    public interface INMCFPropertyValueTypeRegistry
    {
        INMCFPropertyValue CreatePropertyValue(PROPERTY_VALUE_TYPE type);
    }
}
