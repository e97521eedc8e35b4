using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// This class defines some static asset commands shared in Editing UI.
    /// </summary>
    public static class AssetCommands
    {
        public static readonly CompositeCommand ImportCommand = new CompositeCommand();
        public static readonly CompositeCommand ImportAVCHDCommand = new CompositeCommand();
    }
}
