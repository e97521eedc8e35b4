/*
 * Contract for converting a notification's string-keyed object dictionary into an instance of a
 * type with a parameterless constructor.
 */
using System.Collections.Generic;

namespace MITETOR.Utils.Client.NotificationCenter.Interfaces
{
    public interface INotificationDataConverter
    {
        T ConvertNotificationData<T> (IDictionary<string, object> data) where T : new ();  
    }
}
