/*
 * XAML markup extension that returns every value of a configured enum type, including nullable
 * enums.
 */
using System;
using System.Windows;
using System.Windows.Markup;

public sealed class EnumValuesExtension: MarkupExtension
{
	private Type enumType;

	public EnumValuesExtension ()
	{
	}

	public EnumValuesExtension (Type type)
	{
		this.SetEnumType (type);
	}

	public Type GetEnumType ()
	{
		return this.enumType;
	}

	public void SetEnumType (Type type)
	{
		// Setting the same type again does nothing and null is accepted, but a non-enum type
		// throws before the field changes.
		if (type != this.enumType) {
			if (type != null) {
				Type underlyingType = Nullable.GetUnderlyingType (type) ?? type;
				if (!underlyingType.IsEnum) {
					throw new ArgumentException (StringTable.GetString2 (1544438808));
				}
			}
			this.enumType = type;
		}
	}

	public override Object ProvideValue (IServiceProvider serviceProvider)
	{
		if (this.enumType == null) {
			throw new InvalidOperationException (StringTable.GetString2 (1544438840));
		}
		Type underlyingType = Nullable.GetUnderlyingType (this.enumType) ?? this.enumType;
		Array values = Enum.GetValues (underlyingType);
		if (underlyingType == this.enumType) {
			return values;
		}
		// For a nullable enum the array gets one extra leading slot, so three values land at
		// indexes 1 to 3 of a four-element array.
		Array valuesWithNull = Array.CreateInstance (underlyingType, values.Length + 1);
		values.CopyTo (valuesWithNull, 1);
		return valuesWithNull;
	}
}
