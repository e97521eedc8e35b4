// Stand-in for the preview engine's IPlayback: the player role the editor's sample player takes; nothing here calls a player through it, so it names no members.

namespace SelleVan.Preview.Interface
{
    public interface IPlayback
    {
    }
}
