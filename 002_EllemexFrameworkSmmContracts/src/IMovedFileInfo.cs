namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Presents information about a moved file.
	/// </summary>
	public interface IMovedFileInfo
	{
		/// <summary>
		/// Returns the old path.
		/// </summary>
		IMediaPath OldPath { get; }

		/// <summary>
		/// Returns the new path.
		/// </summary>
		IMediaPath NewPath { get; }

		/// <summary>
		/// Returns the owner Id - if it is a thumbnail, the thumbnail source 
		/// else (e.g. metadata path), null.
		/// </summary>
		object OwnerId { get; }
	}
}
