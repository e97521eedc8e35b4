/*
 * Receives the name of the new timeline format when the format changes.
 */
namespace SelleVan.EditingUI
{
    public interface INotifyTimelineFormatChanged
    {
        void OnTimelineFormatChanged(string formatName);
    }
}
