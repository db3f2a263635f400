/*
 * Converts a base64 string from a binding into a BitmapImage by decoding it into a memory stream.
 * Non-string values give null, any decode or image error is caught and also yields null, and
 * converting back always returns null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace TotalSecurity.Views
{
	public sealed class Base64ImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				string text = value as string;
				bool flag = text == null;
				object result;
				if (flag)
				{
					result = null;
				}
				else
				{
					BitmapImage bitmapImage = new BitmapImage();
					bitmapImage.BeginInit();
					bitmapImage.StreamSource = new MemoryStream(System.Convert.FromBase64String(text));
					bitmapImage.EndInit();
					result = bitmapImage;
				}
				return result;
			}
			catch (Exception)
			{
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
