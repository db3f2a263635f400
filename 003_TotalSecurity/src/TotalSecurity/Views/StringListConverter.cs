/*
 * Joins a List<string> into one text with a line break after each entry, and splits text back on
 * CRLF into a list, dropping empty lines. On Windows, [a, b] becomes "a\r\nb\r\n" and round-trips
 * to [a, b], while an empty entry is lost.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace TotalSecurity.Views
{
	public sealed class StringListConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			StringBuilder result = new StringBuilder();
			IEnumerable<string> enumerable = (List<string>)value;
			foreach (string value2 in enumerable)
			{
				result.AppendLine(value2);
			}
			return result.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string[] res = ((string)value).Split(new string[]
			{
				"\r\n"
			}, StringSplitOptions.RemoveEmptyEntries);
			return res.ToList<string>();
		}
	}
}
