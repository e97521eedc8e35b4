// Stand-in for the DirectShow pin directions: the directions the players look pins up by.
namespace SelleVan.Common.Interop
{
    public enum PinDirection
    {
        Input = 0,
        Output = 1,
    }
}
