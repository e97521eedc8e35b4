// Stand-in for the editing engine's ICustomizableItem: an effect, title or transition whose properties the user saved under a name of his own.

namespace SelleVan.Editing
{
    public interface ICustomizableItem
    {
        bool IsCustom { get; }

        string CustomName { get; }
    }
}
