/*
 * Contract for an object that exposes a notification center together with a string notifier
 * identifier.
 */
namespace MITETOR.Utils.Client.NotificationCenter.Interfaces
{
    public interface INotifier
    {
        INotificationCenter NotificationCenter { get; }
        string NotifierId { get; }
    }
}
