// Stand-in for the editing engine's RenderMode: how a media preview draws its frames.

namespace SelleVan.Editing
{
    public enum RenderMode
    {
        Advanced2D,
    }
}
