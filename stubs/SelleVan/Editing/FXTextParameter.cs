// Stand-in for the editing engine's FXTextParameter: the background colour and opacity of a title.

namespace SelleVan.Editing
{
    public class FXTextParameter
    {
        public uint backgroundColor;
        public double backgroundOpacity;
    }
}
