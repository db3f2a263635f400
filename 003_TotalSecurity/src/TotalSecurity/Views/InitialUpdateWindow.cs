using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
	public sealed partial class InitialUpdateWindow : Window, IComponentConnector
	{
		internal InitialUpdateWindow rootWindow;

		internal Grid rootGrid;

		internal TextBlock statusText;

		internal Button actionButton;

		internal Grid contentGrid;

		internal Grid detailsGrid;

		internal Canvas animationCanvas;

		internal Grid footerGrid;

		internal Border statusBorder;

		private bool contentLoaded;

        public InitialUpdateWindow() : base()
		{
			this.InitializeComponent();
		}

		internal void OnScanStateChanged(ProtectionEnums.ScanAction e)
		{
			InitialUpdateAnimationState state = new InitialUpdateAnimationState();
			state.owner = this;
			state.activeStoryboard = null;
			try
			{
				ProtectionEnums.ScanAction cn = e;
				switch (cn)
				{
				case ProtectionEnums.ScanAction.Scan:
				{
					base.Dispatcher.Invoke(new Action(state.RunScanAnimation), new object[0]);
					return;
				}
				case ProtectionEnums.ScanAction.Scan_InfectionFound:
				{
					state.activeStoryboard = (Storyboard)this.FindResource("Animation_Scan_Infection_Found");
					state.activeStoryboard.Begin(this);
					return;
				}
				case ProtectionEnums.ScanAction.StopScan:
				{
					base.Dispatcher.Invoke(new Action(state.RunStopScanAnimation), new object[0]);
					return;
				}
				case ProtectionEnums.ScanAction.Cleaning:
				{
					state.activeStoryboard = (Storyboard)this.FindResource("Animation_Start_Cleaning");
					state.activeStoryboard.Begin(this);
					return;
				}
				case ProtectionEnums.ScanAction.CleaningStop:
				{
					state.activeStoryboard = (Storyboard)this.FindResource("AnimationStartCleaningStop");
					state.activeStoryboard.Begin(this);
					return;
				}
				case ProtectionEnums.ScanAction.RemoveFiles:
				{
					Dispatcher dispatcher = Application.Current.Dispatcher;
					DispatcherHelper.BeginInvoke(dispatcher, new Action(state.RunRemoveFilesAnimation));
					return;
				}
				default:
					return;
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				RegionCatalog.Logger.LogError("wIntialUpdate|AnimationStartStop", ex2);
			}
			finally
			{
				state.activeStoryboard = null;
			}
		}

		[DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!this.contentLoaded)
			{
				this.contentLoaded = true;
				Application.LoadComponent(this, new Uri("/TotalSecurity;component/views/uc/wintialupdate.xaml", UriKind.Relative));
			}
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
		internal Delegate CreateEventDelegate(Type e, string f)
		{
			return Delegate.CreateDelegate(e, this, f);
		}

		[EditorBrowsable(EditorBrowsableState.Never), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
		void System.Windows.Markup.IComponentConnector.Connect(int e, object f)
		{
			int x = e;
			switch (x)
			{
			case 1:
				this.rootWindow = (InitialUpdateWindow)f;
				return;
			case 2:
				this.rootGrid = (Grid)f;
				return;
			case 3:
				this.statusText = (TextBlock)f;
				return;
			case 4:
				this.actionButton = (Button)f;
				return;
			case 5:
				this.contentGrid = (Grid)f;
				return;
			case 6:
				this.detailsGrid = (Grid)f;
				return;
			case 7:
				this.animationCanvas = (Canvas)f;
				return;
			case 8:
				this.footerGrid = (Grid)f;
				return;
			case 9:
				this.statusBorder = (Border)f;
				return;
			default:
				this.contentLoaded = true;
				return;
			}
		}

		private sealed partial class InitialUpdateAnimationState
		{
			public Storyboard activeStoryboard;

			public InitialUpdateWindow owner;

			// The storyboard keys follow ScanView's (ScanResult.xaml.cs).
			internal void RunScanAnimation()
			{
				this.activeStoryboard = (Storyboard)this.owner.FindResource("Animation_Start_Scan");
				this.activeStoryboard.Begin(this.owner);
			}

			internal void RunStopScanAnimation()
			{
				this.activeStoryboard = (Storyboard)this.owner.FindResource("Animation_Stop_Scan");
				this.activeStoryboard.Begin(this.owner);
			}

			/// <summary>Runs later on the dispatcher, so it logs its own errors.</summary>
			internal void RunRemoveFilesAnimation()
			{
				try
				{
					this.activeStoryboard = (Storyboard)this.owner.FindResource("Animation_Remove_Files");
					this.activeStoryboard.Begin(this.owner);
				}
				catch (Exception ex)
				{
					RegionCatalog.Logger.LogError("wIntialUpdate|RemoveFilesAnimation", ex);
				}
			}
		}
	}
}
