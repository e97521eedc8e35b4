using System.Windows.Media.Imaging;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// The logo shown for a community.
    /// </summary>
    public interface ICommunityLogoProvider
    {
        BitmapFrame GetLogoForCommunity(string communityId);
    }
}
