using System;
using System.Linq;
using System.Collections.Generic;
public static partial class EnumHelper
{
#pragma warning disable 1591
	/// <summary>
	/// This runs lazily: nothing, not even the ael call, happens until the result is first
	/// enumerated. It yields each value of T for which aem(flags, x) is true, in GetValues order.
	/// </summary>
	public static IEnumerable<T> FilteredEnumValues<T>(T flags)
		where T : struct
	{
		EnumHelper.ael<T>(true);
		foreach(T x in System.Enum.GetValues(typeof(T)).Cast<T>())
		{
			if(!EnumHelper.aem<T>(flags, x))
				continue;
			yield return x;
		}
	}
#pragma warning restore 1591
}
