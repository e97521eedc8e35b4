/*
 * Provides double extension methods: a closeness test that delegates to DoubleUtilities.AreClose,
 * and a check that is true for NaN or either infinity.
 */
using System;
using System.Windows.Media.Animation;
using System.Windows.Markup;

namespace SelleVan.EditingUI
{
	public static class DoubleExtensions
	{
		public static bool AreClose( this double value1, double value2 )
		{
			return SelleVan.Common.DoubleUtilities.AreClose( value1, value2 );
		}

		public static bool IsInfinityOrNaN( this double value )
		{
			return Double.IsNaN( value ) || Double.IsInfinity( value );
		}
	}
}
