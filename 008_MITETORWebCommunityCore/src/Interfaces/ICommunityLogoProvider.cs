using System.Windows.Media.Imaging;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    public interface ICommunityLogoProvider
    {
        BitmapFrame GetLogoForCommunity(string communityId);
    }
}
