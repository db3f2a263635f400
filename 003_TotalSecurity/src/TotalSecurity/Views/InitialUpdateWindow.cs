/*
 * Plays scan-state animations on a window by looking up storyboards by resource key and starting
 * them against the window. Each call to OnScanStateChanged builds a fresh
 * InitialUpdateAnimationState holding the window and the current storyboard. Scan and StopScan run
 * synchronously through the window's Dispatcher.Invoke, and RemoveFiles is queued on the
 * application dispatcher. The remaining three cases start on the calling thread. Unlisted actions
 * do nothing.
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
using System.Windows.Threading;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
	public sealed partial class InitialUpdateWindow : Window, IComponentConnector
	{
        public InitialUpdateWindow() : base()
		{
			this.InitializeComponent();
		}

		internal void OnScanStateChanged(ProtectionEnums.ScanAction e)
		{
			// A new state object per call means overlapping calls never share a storyboard
			// reference.
			InitialUpdateAnimationState state = new InitialUpdateAnimationState();
			state.owner = this;
			state.activeStoryboard = null;
			try
			{
				switch (e)
				{
				case ProtectionEnums.ScanAction.Scan:
				{
					// Invoke waits for the delegate and rethrows its exceptions here, so a missing
					// "Animation_Start_Scan" resource is caught and logged below.
					base.Dispatcher.Invoke(new Action(state.RunScanAnimation), new object[0]);
					return;
				}
				case ProtectionEnums.ScanAction.Scan_InfectionFound:
				{
					// Begins on the calling thread with no dispatcher hop, so this caller must
					// already be on the window's UI thread.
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
					// This only queues the work and returns at once, so the catch below never sees
					// its errors; the callback has its own try for that reason.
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
				// For the queued RemoveFiles case this runs before the callback, which then sets
				// activeStoryboard itself afterwards.
				state.activeStoryboard = null;
			}
		}

		private sealed partial class InitialUpdateAnimationState
		{
			public Storyboard activeStoryboard;

			/// <summary>
			/// Serves both as the resource scope for FindResource and as the containing element
			/// passed to Begin.
			/// </summary>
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
