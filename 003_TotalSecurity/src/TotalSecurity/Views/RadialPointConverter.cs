/*
 * Places a point on a circle. values[0] is an angle in degrees, measured clockwise from the top;
 * values[1] is both radius base and centre offset; half of values[2] is subtracted from the
 * radius. Example: 90, 50 and 10 give (95, 50).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TotalSecurity.Views
{
	public sealed class RadialPointConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			double valueD = (double)values[0];
			double targetValue1 = (double)values[1];
			double targetValue2 = (double)values[2];
			double angle = valueD * 3.1415926535897931 / 180.0;
			double x = Math.Sin(angle) * (targetValue1 - targetValue2 / 2.0) + targetValue1;
			double y = -Math.Cos(angle) * (targetValue1 - targetValue2 / 2.0) + targetValue1;
			return new Point(x, y);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
