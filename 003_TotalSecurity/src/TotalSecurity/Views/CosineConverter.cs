/*
 * Maps a percentage and a diameter to the x coordinate of a point on a circle of that diameter,
 * for a one-way multi-binding.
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
    public sealed class CosineConverter : IMultiValueConverter {
        public CosineConverter () {}
        public object Convert (object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            double percent = 0;
            try {
                // A first value that is missing or cannot be cast to double leaves percent at 0
                // instead of failing the binding.
                percent = (double)values[0];
            }
            catch (Exception) {}
            // The size value has no such guard, so a non-double here throws to the binding engine.
            double size = (double)values[1];
            double radius = size / 2;
            double offset = radius * Math.Cos (2 * Math.PI * percent / 100);
            // A percent of 0 to 100 is one full turn starting at the left edge: size 100 gives 0
            // at 0%, 50 at 25% and 100 at 50%.
            double result = -offset + radius;
            return result;
        }
        public object[] ConvertBack (object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException ();
        }
    }
}
