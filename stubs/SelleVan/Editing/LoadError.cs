// Stand-in for the editing engine's LoadError: how loading a movie ended.

namespace SelleVan.Editing
{
    public enum LoadError
    {
        NoError,
        PartialLoadedAVCHD,
    }
}
