using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// The indexed-folder settings shared by the programs of the suite.
	/// </summary>
	[Guid("7C4F1A2E-6B3D-4E58-A1F0-9D2C8B5E3A74")]
	[ComVisible(true)]
	public interface ISharedIndexedFolderSettings
	{
		/// <summary>
		/// The object in the shared data store that holds the settings.
		/// </summary>
		SharedObjectId Id { get; }

		/// <summary>
		/// True when the Windows libraries are indexed as well.
		/// </summary>
		bool IncludeWindowsLibrary { get; }

		/// <summary>
		/// True when small files are indexed as well.
		/// </summary>
		bool IndexSmallFiles { get; }

		/// <summary>
		/// The object ids of the indexed folders.
		/// </summary>
		[ComVisible(false)]
		IEnumerable<MediaObjectId> Folders { get; }
	}
}
