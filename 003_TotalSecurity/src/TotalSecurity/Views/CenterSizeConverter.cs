/*
 * Combines two bound doubles into a square Size for a multi-binding, one way only.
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
    public sealed class CenterSizeConverter : IMultiValueConverter {
        public CenterSizeConverter () {}
        public object Convert (object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            double outer = (double)values[0];
            double inner = (double)values[1];
            // Division binds before subtraction, so each side is outer minus half of inner: outer
            // 100 and inner 20 give a 90 by 90 size. A value that is not a boxed double makes the
            // cast throw.
            Size size = new Size (outer - inner / 2, outer - inner / 2);
            return size;
        }
        public object[] ConvertBack (object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            // Only one-way bindings are supported; any attempt to convert back throws.
            throw new NotSupportedException ();
        }
    }
}
