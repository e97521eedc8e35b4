using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// One line of the details list: an item's title, its result and the reason in words.
    /// </summary>
    public interface IMediaItemResult
    {
        string Id { get; }
        string Title { get; }
        string Details { get; }
        ResultType Result { get; }
    }
}
