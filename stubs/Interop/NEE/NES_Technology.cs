// Stand-in for the editing engine's processing technologies (NEE type library).
namespace NEE
{
    public enum NES_Technology
    {
        NES_Technology_CPU = 0,
        NES_Technology_GPU = 1,
    }
}
