/*
 * Turns an object into a name-sorted list of its readable public instance properties and their
 * values as text, leaving out indexers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// The public properties of an object with their current values, for the media source debug
    /// view.
    /// </summary>
    public class ObjectPropertiesVM
    {
        public ObjectPropertiesVM(object value)
        {
            // value must not be null, since GetType is called on it.
            Properties = value.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .OrderBy(p => p.Name)
                .Select(p => new KeyValuePair<string, string>(p.Name, ReadValue(p, value)))
                .ToList();
        }

        public List<KeyValuePair<string, string>> Properties { get; private set; }

        private static string ReadValue(PropertyInfo property, object owner)
        {
            try
            {
                object value = property.GetValue(owner, null);
                return value == null ? string.Empty : value.ToString();
            }
            catch (Exception ex)
            {
                // The innermost message is used because reflection wraps an exception thrown by a
                // getter in a TargetInvocationException.
                return ex.GetBaseException().Message;
            }
        }
    }
}
