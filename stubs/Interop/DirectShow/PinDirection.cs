// Stand-in for the DirectShow pin directions.
namespace SelleVan.Common.Interop
{
    public enum PinDirection
    {
        Input = 0,
        Output = 1,
    }
}
