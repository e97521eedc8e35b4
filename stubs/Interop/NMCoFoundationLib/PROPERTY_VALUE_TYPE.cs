// Stand-in for the NMCoFoundation COM property value types: the type tags of property values.
namespace NMCoFoundationLib
{
    public enum PROPERTY_VALUE_TYPE
    {
        PV_UNDEFINED = 0,
        PV_TYPE_STRING = 1,
        PV_TYPE_INT32 = 2,
        PV_TYPE_INT64 = 3,
        PV_TYPE_BOOL = 4,
        PV_TYPE_DOUBLE = 5,
        PV_TYPE_RAWBYTES = 6,
        PV_TYPE_COMPLEX = 7,
        PV_TYPE_TIMESTAMP = 8,
        PV_TYPE_DIMENSION = 9,
        PV_TYPE_DOUBLE_ARRAY = 10,
        PV_TYPE_DATAOBJECT = 11
    }
}
