// Stand-in for the engine's autoplay media kinds: which Windows autoplay event the players are read for.
namespace Ellemex.Recode.Utilities
{
    public enum AutoPlayType
    {
        Video,
    }
}
