using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace TotalSecurity.Views
{
	public sealed class RestoreConfirmWindow : Window, IComponentConnector
	{
        internal RestoreConfirmWindow rootWindow;

        internal Button confirmButton;

        internal Image confirmImage;

		private bool contentLoaded;

		static RestoreConfirmWindow()
		{
			RestoreConfirmWindow.isFirstLoad = false;
		}

        public RestoreConfirmWindow() : base()
		{
			this.InitializeComponent();
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (!this.contentLoaded)
			{
				this.contentLoaded = true;
				Application.LoadComponent(this, new Uri("/TotalSecurity;component/views/uc/ucrestoreconfirm.xaml", UriKind.Relative));
			}
		}

		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate CreateEventDelegate(Type e, string f)
		{
			return Delegate.CreateDelegate(e, this, f);
		}

		[EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void System.Windows.Markup.IComponentConnector.Connect(int e, object f)
		{
			int x = e;
			switch (x)
			{
			case 1:
				this.rootWindow = (RestoreConfirmWindow)f;
				return;
			case 2:
				this.confirmButton = (Button)f;
				return;
			case 3:
				this.confirmImage = (Image)f;
				return;
			default:
				this.contentLoaded = true;
				return;
			}
		}

        internal static bool isFirstLoad;
	}
}
