/*
 * Contract by which an object reports, through IsNull, whether it acts as a null object.
 */
namespace MITETOR.Utils.Client.NotificationCenter.Interfaces
{
    public interface INullObject
    {
        bool IsNull();
    }
}
