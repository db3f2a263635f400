using System;
using System.Windows;

/// <summary>
/// Routed event data carrying a start and end time. Both stay DateTime.MinValue until they are set.
/// </summary>
public sealed class DateRangeEventArgs : RoutedEventArgs
{
    private DateTime _startTime;
    private DateTime _endTime;

    public DateRangeEventArgs(RoutedEvent e)
        : base(e)
    { }

    /// <summary>
    /// Gets the start time.
    /// </summary>
    public DateTime GetStartTime()
    {
        return _startTime;
    }

    /// <summary>
    /// Sets the start time.
    /// </summary>
    public void SetStartTime(DateTime value)
    {
        _startTime = value;
    }

    /// <summary>
    /// Gets the end time.
    /// </summary>
    public DateTime GetEndTime()
    {
        return _endTime;
    }

    /// <summary>
    /// Sets the end time.
    /// </summary>
    public void SetEndTime(DateTime value)
    {
        _endTime = value;
    }
}
