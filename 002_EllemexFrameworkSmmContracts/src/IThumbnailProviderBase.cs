namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// updateMode and PixelStore content reach the GMDS only on ForceGmdsUpdate when they were not
	/// written immediately.
	/// </summary>
	public interface IThumbnailProviderBase
	{
		/// <summary>
		/// force that the Content of the PixelStore is updated to the GMDS
		/// </summary>
		void ForceGmdsUpdate();

		bool IsThumbnailExisting(
			IMediaPath sourceFile,
			ThumbnailSize size,
			System.DateTime	fileModificationTimeUtc);

		/// <summary>
		/// Both settings should be set before requesting thumbnails so the provider applies them.
		/// </summary>
		int EllemexApplicationId { get; set; }
		PolicyParameters PolicyParameters { get; set; }

		/// <summary>
		/// In some use cases, an application-ThumbnailProvider can get the information from 
		/// an application-specific thumbnail service, which might be installed or accessible.
		/// To avoid that a thumbnail from the autog library will allocate performance, 
		/// it is allowed to store this user-defined thumbnail in the Autog system.
		/// This method does NOT create a copy of the thumbnail.
		/// </summary>
		void StoreUserThumbnail(IMediaPath sourceFile,
			IMediaPath userThumbnail,
			System.DateTime fileModificationTime);

		/// <summary>
		/// Same mapper used to turn source paths into ids.
		/// </summary>
		IObjectIdPathMapper PathMapper { get; }
	}
}
