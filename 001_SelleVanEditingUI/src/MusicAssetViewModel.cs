using SelleVan.AssetsManager;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// A piece of the sample music library. A premium piece can be used only with a licence for it.
    /// </summary>
    public class MusicAssetViewModel : AudioFileViewModel
    {
        private readonly bool _isPremium;

        public MusicAssetViewModel(AudioFile asset, TreeViewItemViewModel parent, bool isPremium)
            : base(asset, parent)
        {
            _isPremium = isPremium;
        }

        public bool IsPremium
        {
            get { return _isPremium; }
        }

        public override bool CanUse
        {
            get { return !_isPremium || Ellemex.License.License.IsValid; }
        }
    }
}
