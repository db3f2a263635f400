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
	public sealed class TrayPostCardDetailsWindow : Window, IComponentConnector
	{
		internal TrayPostCardDetailsWindow rootWindow;

		internal DoubleAnimation slideAnimation;

		internal Button closeButton;

		private bool contentLoaded;

        public TrayPostCardDetailsWindow() : base()
		{
			this.InitializeComponent();
			this.slideAnimation.From = (double?)SystemParameters.WorkArea.Width;
			this.slideAnimation.To = (double?)((double)SystemParameters.WorkArea.Width - base.Width);
			base.Loaded += new RoutedEventHandler(this.OnWindowLoaded);
		}

		private void OnWindowLoaded(object e, RoutedEventArgs f)
		{
			base.Left = (double)SystemParameters.WorkArea.Width - base.Width;
			base.Top = (double)SystemParameters.WorkArea.Height - base.Height;
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!this.contentLoaded)
			{
				this.contentLoaded = true;
				Application.LoadComponent(this, new Uri("/TotalSecurity;component/views/trayng/windowtraypostcarddetails.xaml", UriKind.Relative));
			}
		}

		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate CreateEventDelegate(Type e, string f)
		{
			return Delegate.CreateDelegate(e, this, f);
		}

		[DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void System.Windows.Markup.IComponentConnector.Connect(int e, object f)
		{
			int x = e;
			switch (x)
			{
			case 1:
				this.rootWindow = (TrayPostCardDetailsWindow)f;
				return;
			case 2:
				this.slideAnimation = (DoubleAnimation)f;
				return;
			case 3:
				this.closeButton = (Button)f;
				return;
			default:
				this.contentLoaded = true;
				return;
			}
		}
	}
}
