/*
 * Flag set of policy options.
 */
using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary> IC-free </summary>
	[Guid("A8166ADD-C826-45C2-87AC-974ADB4A895F")]
	[ComVisible(true)]
	[Flags]
	public enum PolicyParameters
	{
		/// <summary>
		/// Combine bits with OR, e.g. UseProductRegistration | UseUsageStatistics gives 6.
		/// </summary>
		None = 0,
		N11EnableOldGenerationProducts = 0x0001,
		UseProductRegistration = 0x0002,
		UseUsageStatistics = 0x0004,
	}
}
