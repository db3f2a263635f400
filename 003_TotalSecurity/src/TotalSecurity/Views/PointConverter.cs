/*
 * Builds a Point from a bound x position and a size, for a one-way multi-binding.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
namespace TotalSecurity.Views {
    public sealed class PointConverter : IMultiValueConverter {
        public PointConverter () {}
        public object Convert (object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            double left = (double)values[0];
            double size = (double)values[1];
            // The y coordinate is half the given size: left 30 and size 80 give (30, 40). Both
            // values must be boxed doubles or the cast throws.
            Point point = new Point (left, size / 2);
            return point;
        }
        public object[] ConvertBack (object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException ();
        }
    }
}
