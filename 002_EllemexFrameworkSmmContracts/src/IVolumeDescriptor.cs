using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
	/// <summary>
	/// Interface for Volumedescriptors. Provides methods to compare volumedescriptors with each other, serialize or extract information from them.
	/// </summary>
	[Guid("DE61E5CF-5637-4BD1-B36B-8D057ADB979D")]
	[ComVisible(true)]
	public interface IVolumeDescriptor
	{
		/// <summary>
		/// The volume label
		/// </summary>
		string VolumeLabel { get; }

		/// <summary>
		/// Serialize a volume descriptor to string
		/// </summary>
		string Serialize();

		/// <summary>
		/// Compare volume descriptors with each other to calculate the matching score
		/// </summary>
		MatchingScore CompareTo(IVolumeDescriptor other);

		/// <summary>
		///  Get the value of an extended property based on its name
		/// </summary>
		string GetPropertyValue(string name);
	}
}
