using System;

namespace NORSATIX.Isor.Common.Utils.Extensions
{
	public static class Extensions
	{
		/// <summary>True when the value equals one of the given values.</summary>
		public static bool In<T>(this T value, params T[] values)
		{
			return Array.IndexOf(values, value) >= 0;
		}
	}
}
