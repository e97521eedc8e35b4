/*
 * Contract for an object that exposes a notification center together with a string observer
 * identifier.
 */
namespace MITETOR.Utils.Client.NotificationCenter.Interfaces
{
    public interface IObserver
    {
        INotificationCenter NotificationCenter { get; }
        string ObserverId { get; }
    }
}
