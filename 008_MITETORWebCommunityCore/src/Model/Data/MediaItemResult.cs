/*
 * Pairs a fixed item id with settable title, details and result. Result defaults to 0, which is
 * NotStarted.
 */
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Core.Model.Data
{
    public class MediaItemResult : IMediaItemResult
    {
        public MediaItemResult(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
        public string Title { get; set; }
        public string Details { get; set; }
        public ResultType Result { get; set; }
    }
}
