/*
 * Maps a percentage and a diameter to the y coordinate of a point on a circle of that diameter,
 * for a one-way multi-binding. Used with the cosine converter's x, it traces the circle.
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
    public sealed class SineConverter : IMultiValueConverter {
        public SineConverter () {}
        public object Convert (object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            double percent = 0;
            try {
                // A first value that is missing or cannot be cast to double leaves percent at 0,
                // which puts the result at the radius.
                percent = (double)values[0];
            }
            catch (Exception) {}
            // The size value has no guard, so a non-double here throws to the binding engine.
            double size = (double)values[1];
            double radius = size / 2;
            double offset = radius * Math.Sin (2 * Math.PI * percent / 100);
            // With size 100, the result is 50 at 0%, 100 at 25%, 50 at 50% and 0 at 75%.
            double result = offset + radius;
            return result;
        }
        public object[] ConvertBack (object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException ();
        }
    }
}
