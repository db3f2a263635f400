using System;
using System.Windows.Threading;

/// <summary>Hands work to the window's thread (the decompiler left it as DispatcherHelper and UiDispatcher).</summary>
public static class DispatcherHelper
{
    /// <summary>Runs the work on the dispatcher's thread and returns when it is done.</summary>
    public static void Invoke(Dispatcher dispatcher, Action action)
    {
        dispatcher.Invoke(action);
    }

    /// <summary>Queues the work on the dispatcher's thread and returns at once.</summary>
    public static void BeginInvoke(Dispatcher dispatcher, Action action)
    {
        dispatcher.BeginInvoke(action);
    }
}
