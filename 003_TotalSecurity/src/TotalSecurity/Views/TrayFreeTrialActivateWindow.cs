/*
 * Tray popup that slides in from the right edge of the work area and settles in its bottom-right
 * corner. The constructor sets the slide animation's start and end X values, and the Loaded
 * handler places the window. Both steps log errors instead of throwing.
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
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
	public sealed partial class TrayFreeTrialActivateWindow : Window, IComponentConnector
	{
        public TrayFreeTrialActivateWindow() : base()
		{
			try
			{
				this.InitializeComponent();
				// Needs Width from the markup loaded above. With a work-area width of 1920 and a
				// Width of 400, the slide runs from 1920 to 1520; if the markup sets no Width,
				// Width is NaN and so is To.
				this.slideAnimation.From = (double?)SystemParameters.WorkArea.Width;
				this.slideAnimation.To = (double?)((double)SystemParameters.WorkArea.Width - base.Width);
				base.Loaded += new RoutedEventHandler(this.OnWindowLoaded);
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("WindowTrayNotifierDiscount|WindowTrayFreeTrailActivate|", ex2);
			}
		}

		private void OnWindowLoaded(object e, RoutedEventArgs f)
		{
			try
			{
				// With a work area of 1920×1040 and a 400×200 window, Left is 1520 and Top is 840.
				base.Left = (double)SystemParameters.WorkArea.Width - base.Width;
				base.Top = (double)SystemParameters.WorkArea.Height - base.Height;
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("WindowTrayFreeTrailActivate|MainWindow_Loaded|", ex2);
			}
		}
	}
}
