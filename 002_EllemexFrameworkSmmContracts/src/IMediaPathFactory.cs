using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Creates media paths.
	/// </summary>
	[Guid("3B0E2C61-8D7A-4E0B-9F1C-5A6D2E7B4C19")]
	[ComVisible(true)]
	public interface IMediaPathFactory
	{
		/// <summary>
		/// Creates the media path of a full file system path.
		/// </summary>
		IMediaPath CreateFromFullPath(string fullPath, bool isDirectory);
	}
}
