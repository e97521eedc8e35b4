/*
 * Ranks how well two paths or volumes match.
 */
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	[Guid("7E7F841D-0DD2-40F7-8D5F-D08DA2C08BEE")]
	[ComVisible(true)]
	public enum MatchingScore
	{
		/// <summary>
		/// Higher is a better match, and negative values mean mismatch.
		/// </summary>
		Full = 4,
		PerfectMatch = 3,
		ProbableMatch = 2,
		MightMatch = 1,
		None = 0,
		ProbableMismatch = -2,
		SureMismatch = -3,
		/// <summary>
		/// Kept far below every other score.
		/// </summary>
		Undefined = -999
	} ;
}
