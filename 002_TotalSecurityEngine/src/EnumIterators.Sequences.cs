/*
 * Lazy iterators: one keeps only the first item for each key in a sequence, and the others yield
 * each member of an enum type in GetValues order.
 */
using System;
using System.Collections.Generic;
public static partial class EnumIterators
{
	public static IEnumerable<T> DistinctByIterator<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
	{
		HashSet<TKey> seen = new HashSet<TKey>();
		foreach(T f in source)
		{
			// Add returns false for a key already in the set, so a later item with a repeated key
			// is skipped.
			if(!seen.Add(keySelector(f)))
				continue;
			yield return f;
		}
	}

	public static IEnumerable<T0> EnumValues2<T0>()
		where T0 : struct
	{
		foreach(T0 f in Enum.GetValues(typeof(T0)))
		{
			yield return f;
		}
	}

	public static IEnumerable<T0> CastEnumValues<T0>(T0 value)
	{
		foreach(object f in Enum.GetValues(typeof(T0)))
		{
			yield return (T0)f;
		}
	}

}
