/// <summary>
/// The upgrade window's download progress: the package's name, its size and the bytes received.
/// </summary>
public sealed class ScanStatistics
{
    private long done;

    private long total;

    private string label;

    public long GetDone()
    {
        return done;
    }

    public void SetDone(long value)
    {
        done = value;
    }

    public long GetTotal()
    {
        return total;
    }

    public void SetTotal(long value)
    {
        total = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    /// <summary>0 while the size is not known.</summary>
    public double GetPercentage()
    {
        return total > 0 ? done * 100.0 / total : 0.0;
    }
}
