// Stand-in for the editing engine's timeline aspect ratios (NEE type library).
namespace NEE
{
    public enum TLAspectRatio
    {
        W_16_9 = 1,
    }
}
