namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Only for tests: ClearDatabase drops all mappings.
	/// </summary>
	public interface ITestObjectIdPathMapper
	{
		/// <summary>
		/// for testing purposes only
		/// </summary>
		void ClearDatabase();
	}
}
