/*
 * Converts between enum values and their underlying numbers. When the target type is an enum, the
 * value becomes that enum; otherwise an enum value becomes its underlying integer, such as 2 for
 * an int-backed member with value 2. Null or other input gives null, and ConvertBack reuses the
 * same logic.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TotalSecurity.Views
{
	public sealed class EnumConverter2 : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			bool flag = value == null;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool isEnum = targetType.IsEnum;
				if (isEnum)
				{
					result = Enum.ToObject(targetType, value);
				}
				else
				{
					bool isEnum2 = value.GetType().IsEnum;
					if (isEnum2)
					{
						result = System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
					}
					else
					{
						result = null;
					}
				}
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Convert(value, targetType, parameter, culture);
		}
	}
}
