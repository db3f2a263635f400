/*
 * Shows a WPF element only when the bound integer equals the integer passed as the converter
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

public sealed class VisibilityConverter : IValueConverter
{   
    public object Convert(object sourceProperty, Type sourceType, object paramater, System.Globalization.CultureInfo culture)
    {
        // Both values are unboxed as int. For example, a source of 2 with a parameter of 2 gives
        // Visible, and with a parameter of 3 gives Collapsed. A string parameter throws
        // InvalidCastException.
        return ((int)sourceProperty == (int)paramater) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type sourceType, object paramater, System.Globalization.CultureInfo culture)
    {
        // The binding works one way only.
        throw new NotSupportedException();
    }
}
