/*
 * Keeps at most one splash window and passes loading messages to it while it is open. Show creates
 * the window once, and the message methods do nothing without it. Hide starts a one-second opacity
 * fade, closes the window and clears the field.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TotalSecurity.Views;

public static class OverlayManager
{
	private static DispatcherTimer fadeTimer;
	private static SplashWindow splashWindow = null;

	public static void Show()
	{
		if (splashWindow == null)
		{
			splashWindow = new SplashWindow();
			splashWindow.ShowSplash();
		}
	}

	public static void Hide()
	{
		if (splashWindow != null)
		{
			FadeOut();
			splashWindow.CloseSplash();
			splashWindow = null;
		}
	}

	public static void ShowWithMessage(string Text)
	{
		if (splashWindow != null)
		{
			splashWindow.ShowLoadingMessage(Text);
		}
	}

	public static void ShowWithOptions(string Text, LoadingInfo e)
	{
		if (splashWindow != null)
		{
			splashWindow.ShowLoadingMessageDetailed(Text, e);
		}
	}

	public static void FadeOut()
	{
		Storyboard fadeOutStoryboard = new Storyboard();
		DoubleAnimation doubleAnimation = new DoubleAnimation
		{
			From = 1.0,
			To = 0.0,
			Duration = new Duration(TimeSpan.FromSeconds(1.0))
		};
		// The animation targets whichever window the field holds when FadeOut is called.
		Storyboard.SetTarget(doubleAnimation, splashWindow);
		Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(UIElement.OpacityProperty));
		fadeOutStoryboard.Children.Add(doubleAnimation);
		// When the fade completes, Hide runs again, finds the field already cleared and returns.
		fadeOutStoryboard.Completed += DtiStoryboard_Completed;
		fadeOutStoryboard.Begin();
	}

	private static void DtiStoryboard_Completed(object sender, System.EventArgs e)
	{
		Hide();
	}
}

/// <summary>Details handed with a loading message; the splash shows the message alone.</summary>
public sealed class LoadingInfo
{
}
