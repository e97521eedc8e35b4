// Stand-in for the preview's IPreTrimViewer: a player that shows a pre-trim range.

namespace SelleVan.Preview.Interface
{
    public interface IPreTrimViewer
    {
    }
}
