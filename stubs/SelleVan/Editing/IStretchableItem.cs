// Stand-in for the editing engine's IStretchableItem: an item whose length can be stretched against its source (ZoomRatio 2.0 = plays twice as long).

namespace SelleVan.Editing
{
    public interface IStretchableItem
    {
        double ZoomRatio { get; set; }
    }
}
