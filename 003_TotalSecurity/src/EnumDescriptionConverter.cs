/*
 * Type converter that shows enum values as EnumHelper descriptions when converting to string.
 */
using System;
using System.ComponentModel;

public sealed class EnumDescriptionConverter : EnumConverter
{
	public EnumDescriptionConverter(Type type) : base(type) {

	}

	public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == typeof(string))
        {
            if (value != null)
			{
                // GetField finds a field only for a named member; an undefined number or a flags
                // combination such as "A, B" has none and yields an empty string, as does null.
                var enumFieldInfo = value.GetType().GetField(value.ToString());
                if (enumFieldInfo != null)
                {
                    string description = EnumHelper.GetDescription(value as Enum);
					return description.ToString();
                }
            }
            return string.Empty;
        }
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
