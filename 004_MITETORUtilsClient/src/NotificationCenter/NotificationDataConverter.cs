/*
 * Builds an instance of a type from a notification's data dictionary. It creates the instance
 * through its parameterless constructor, then copies each value whose key matches a public
 * property name. Properties with no matching key, or whose value is null, keep their constructed
 * value.
 */
namespace MITETOR.Utils.Client.NotificationCenter
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class NotificationDataConverter : MITETOR.Utils.Client.NotificationCenter.Interfaces.INotificationDataConverter
    {
        public T ConvertNotificationData<T>(IDictionary<string, object> data) where T : new()
        {
            T model = ConstructObject<T>();
            SetProperties<T>(model, data);

            return model;
        }

        private T ConstructObject<T>() where T : new()
        {
            ConstructorInfo defaultConstructor = typeof(T).GetConstructor(Type.EmptyTypes);
            return (T)defaultConstructor.Invoke(null);
        }
        private void SetProperties<T>(T obj, IDictionary<string, object> data)
        {
            // Names are matched using the dictionary's own key comparison. A value of the wrong
            // type, or a key matching a property without a setter, makes SetValue throw.
            PropertyInfo[] properties = typeof(T).GetProperties();
            foreach(PropertyInfo property in properties)
            {
                object propertyData = ExtractData(property.Name, data);

                if (null == propertyData)
                {
                    continue;
                }

                property.SetValue(obj, propertyData, null);
            }
        }
        private object ExtractData(string key, IDictionary<string, object> data)
        {
            if (data.ContainsKey(key))
                return data[key];
            return null;
        }
    }
}
