/*
 * Shows a window pinned to the bottom-right corner of the desktop work area. The constructor sets
 * the range of the markup's SlideAnimation, and the Loaded handler places the window.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
namespace TotalSecurity.Views {
    public sealed partial class TrayAccessCleanedWindow : Window, IComponentConnector {
        public TrayAccessCleanedWindow () {
            InitializeComponent ();
            // The animation runs from the work area's right edge to the point where the window's
            // right side meets it.
            SlideAnimation.From = new Nullable<double> (SystemParameters.WorkArea.Width);
            // Width is the value from the markup; if none is set it is NaN and so is this target.
            SlideAnimation.To = new Nullable<double> (SystemParameters.WorkArea.Width - Width);
            Loaded += Window_Loaded;
        }
        private
        void Window_Loaded (object sender, System.Windows.RoutedEventArgs e)
        {
            // Placement waits for Loaded. With a 1920 by 1040 work area and a 300 by 150 window,
            // Left is 1620 and Top is 890.
            Left = SystemParameters.WorkArea.Width - Width;
            Top = SystemParameters.WorkArea.Height - Height;
        }
    }
}
