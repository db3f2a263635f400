using System;
using System.Linq;
using System.Collections.Generic;
public static partial class EnumHelper
{
#pragma warning disable 1591
	/// <summary>
	/// This runs lazily: nothing, not even the CheckIsEnum call, happens until the result is first
	/// enumerated. It yields each value of T for which HasFlag(flags, x) is true, in GetValues order.
	/// </summary>
	public static IEnumerable<T> FilteredEnumValues<T>(T flags)
		where T : struct
	{
		EnumHelper.CheckIsEnum<T>(true);
		foreach(T x in System.Enum.GetValues(typeof(T)).Cast<T>())
		{
			if(!EnumHelper.HasFlag<T>(flags, x))
				continue;
			yield return x;
		}
	}
#pragma warning restore 1591

	/// <summary>Throws when T is not an enum (or, with flags, not a [Flags] enum).</summary>
	private static void CheckIsEnum<T>(bool flags)
		where T : struct
	{
		if(!typeof(T).IsEnum || (flags && !typeof(T).IsDefined(typeof(FlagsAttribute), false)))
			throw new ArgumentException(typeof(T).Name);
	}

	/// <summary>True when every bit of value is set in flags.</summary>
	private static bool HasFlag<T>(T flags, T value)
		where T : struct
	{
		return ((Enum)(object)flags).HasFlag((Enum)(object)value);
	}

	/// <summary>The member's StringValue or DisplayText, else its name.</summary>
	public static string GetDescription(Enum value)
	{
		var field = value.GetType().GetField(value.ToString());
		var text = field == null ? null : (EnumTextAttribute)(Attribute.GetCustomAttribute(field, typeof(StringValueAttribute)) ?? Attribute.GetCustomAttribute(field, typeof(DisplayTextAttribute)));
		return text != null ? text.Value : value.ToString();
	}

	/// <summary>The member's TAttribute text, else its name.</summary>
	public static string GetText<TAttribute>(Enum value)
		where TAttribute : EnumTextAttribute
	{
		var field = value.GetType().GetField(value.ToString());
		var text = field == null ? null : (TAttribute)Attribute.GetCustomAttribute(field, typeof(TAttribute));
		return text != null ? text.Value : value.ToString();
	}
}
