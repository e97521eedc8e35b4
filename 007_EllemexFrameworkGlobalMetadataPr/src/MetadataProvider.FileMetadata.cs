using System;
using System.Runtime.InteropServices;
using INMFPropertyContainer = NMCoFoundationLib.INMCFPropertyContainer;
using INMFPropertyValue = NMCoFoundationLib.INMCFPropertyValue;
using INMFPropertyValueTypeRegistry = NMCoFoundationLib.INMCFPropertyValueTypeRegistry;
using PROPERTY_VALUE_TYPE = NMCoFoundationLib.PROPERTY_VALUE_TYPE;

namespace Ellemex.Framework.GlobalMetadataProvider
{
    /// <summary>
    /// Writing values into the data services' property containers.
    /// </summary>
    public partial class MetadataProvider
    {
        /// <summary>
        /// Puts the value into the container under its legacy id, as a property value of the
        /// matching type. Returns false for a value of a type the container cannot hold.
        /// </summary>
        private static bool StorePropertyInINMCFPropertyContainer(string legacyId, object value, INMFPropertyContainer container, INMFPropertyValueTypeRegistry typeRegistry)
        {
            if (value == null || typeRegistry == null)
            {
                return false;
            }

            PROPERTY_VALUE_TYPE type;
            if (value is string) type = PROPERTY_VALUE_TYPE.PV_TYPE_STRING;
            else if (value is int) type = PROPERTY_VALUE_TYPE.PV_TYPE_INT32;
            else if (value is long) type = PROPERTY_VALUE_TYPE.PV_TYPE_INT64;
            else if (value is bool) type = PROPERTY_VALUE_TYPE.PV_TYPE_BOOL;
            else if (value is double) type = PROPERTY_VALUE_TYPE.PV_TYPE_DOUBLE;
            else if (value is DateTime)
            {
                type = PROPERTY_VALUE_TYPE.PV_TYPE_TIMESTAMP;
                value = ((DateTime)value).ToFileTimeUtc();
            }
            else return false;

            INMFPropertyValue propertyValue = typeRegistry.CreatePropertyValue(type);
            try
            {
                propertyValue.SetValue(value);
                container.SetProperty(legacyId, propertyValue);
            }
            finally
            {
                if (Marshal.IsComObject(propertyValue))
                {
                    Marshal.ReleaseComObject(propertyValue);
                }
            }

            return true;
        }
    }
}
