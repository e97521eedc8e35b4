/*
 * Adapts a community for the provider list by passing through its id, display name and logo. Each
 * getter reads the community again on every access, and no change notifications are raised.
 */
using MITETOR.Utils.Client.Abstract;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;
using System.Windows.Media.Imaging;

namespace MITETOR.WebCommunity.Export.ViewModel
{
	public class ProviderViewModel : ViewModelBase, IProviderViewModel
	{
		private ICommunity Community { get; set; }

		public ProviderViewModel (ICommunity community)
		{
			Community = community;
		}

		public string Id 
		{ 
			get {
				return Community.Id;
			}
		}

        public string Name
        {
            get { 
                return Community.FriendlyName;
            }
        }

		public BitmapFrame Logo
		{
			get {
				return Community.Logo;
            }
		}
	}
}
