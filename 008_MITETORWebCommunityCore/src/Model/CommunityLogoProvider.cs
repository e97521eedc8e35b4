/*
 * Finds a community's logo among the resources at the given URI, using a key built from the
 * community id.
 */
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.Utils.Client.Tools;
using System.Windows.Media.Imaging;

namespace MITETOR.WebCommunity.Core.Model
{
    public class CommunityLogoProvider : ResourceProviderBase, ICommunityLogoProvider
    {
        public CommunityLogoProvider(string resourceUri) : base(resourceUri) { }

        public BitmapFrame GetLogoForCommunity(string communityId)
        {
            // An id of "Abc" gives the key "abcLogo". A stored value that is not a BitmapFrame
            // comes back as null, and a null id throws on ToLower.
            return ValueForResourceKey(string.Format("{0}Logo", communityId.ToLower())) as BitmapFrame;
        }
    }
}
