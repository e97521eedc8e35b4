/*
 * Media library actions; AddFiles is the only member and the default.
 */
namespace SelleVan.Editing
{
    public enum MediaLibraryAction
    {
        AddFiles,
    }
}
