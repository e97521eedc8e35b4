// Stand-in for the NMCoFoundation COM typed property container: lists its properties and reads them by type.
namespace NMCoFoundationLib
{
    public interface INMCFPropertyContainer2 : INMCFPropertyContainer
    {
        INMCFConstStringList GetPropertyList();

        bool HasProperty(string name);

        PROPERTY_VALUE_TYPE GetBasicTypeInfo(string name);

        PROPERTY_VALUE_TYPE GetExactTypeInfo(string name);

        string GetString(string name);

        int GetLong(string name);

        long GetInt64(string name);

        bool GetBoolean(string name);

        double GetDouble(string name);

        object GetBytes(string name);

        _FILETIME GetTimeStamp(string name);

        /// <summary>
        /// Returns the height and gives the width through the argument.
        /// </summary>
        int GetDimension(string name, ref int width);
    }
}
