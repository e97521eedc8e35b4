// Stand-in for the editing engine's SceneItem: a scene of a video clip (found by scene detection) placed as its own clip.

namespace SelleVan.Editing
{
    public class SceneItem : SourceItem
    {
    }
}
