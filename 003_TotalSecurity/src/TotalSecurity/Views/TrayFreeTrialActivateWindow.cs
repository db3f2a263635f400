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
	public sealed class TrayFreeTrialActivateWindow : Window, IComponentConnector
	{
		internal TrayFreeTrialActivateWindow rootWindow;

		internal DoubleAnimation slideAnimation;

		internal Button firstButton;

		internal Button secondButton;

		internal Button thirdButton;

		private bool contentLoaded;

        public TrayFreeTrialActivateWindow() : base()
		{
			// Any failure here is logged and swallowed, so the window is still created, possibly
			// without its slide range or Loaded handler.
			try
			{
				// slideAnimation is assigned through Connect while the XAML loads, so this call
				// must come before the two lines that set its range.
				this.InitializeComponent();
				// Slides from the right edge of the work area to where the window sits flush
				// against it; a 1920 wide area and a 300 wide window give 1920 to 1620.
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
				// Pins the window to the bottom-right corner of the work area.
				base.Left = (double)SystemParameters.WorkArea.Width - base.Width;
				base.Top = (double)SystemParameters.WorkArea.Height - base.Height;
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("WindowTrayFreeTrailActivate|MainWindow_Loaded|", ex2);
			}
		}

		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!this.contentLoaded)
			{
				this.contentLoaded = true;
				Application.LoadComponent(this, new Uri("/TotalSecurity;component/views/trayng/windowtrayfreetrailactivate.xaml", UriKind.Relative));
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void System.Windows.Markup.IComponentConnector.Connect(int e, object f)
		{
			int x = e;
			switch (x)
			{
			case 1:
				this.rootWindow = (TrayFreeTrialActivateWindow)f;
				return;
			case 2:
				this.slideAnimation = (DoubleAnimation)f;
				return;
			case 3:
				this.firstButton = (Button)f;
				return;
			case 4:
				this.secondButton = (Button)f;
				return;
			case 5:
				this.thirdButton = (Button)f;
				return;
			default:
				this.contentLoaded = true;
				return;
			}
		}
	}
}
