/*
 * Tray popup positioned like other tray notifiers. It slides from the work area's right edge to
 * its width minus the window width, then docks in the bottom-right corner on Loaded, without
 * catching errors.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace TotalSecurity.Views
{
	public sealed partial class TrayPostRegWindow : Window, IComponentConnector
	{
        public TrayPostRegWindow() : base()
		{
			this.InitializeComponent();
			this.slideAnimation.From = SystemParameters.WorkArea.Width;
			this.slideAnimation.To = (double)SystemParameters.WorkArea.Width - base.Width;
			base.Loaded += new RoutedEventHandler(this.OnWindowLoaded);
		}

		private void OnWindowLoaded(object e, RoutedEventArgs f)
		{
			base.Left = (double)SystemParameters.WorkArea.Width - base.Width;
			// Measured from the work-area height, so the window's bottom edge sits on the work
			// area's bottom edge.
			base.Top = (double)SystemParameters.WorkArea.Height - base.Height;
		}
	}
}
