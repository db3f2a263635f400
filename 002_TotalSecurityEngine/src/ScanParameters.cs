/// <summary>
/// Holds six scan settings: a filter, a maximum depth, root path, pattern, output path and minimum
/// size. Each is read and written through a same-named pair of methods. Values are stored as given,
/// with no validation, so null paths and zero or negative depth or size are kept. The filter starts
/// as the zero value of ScanFilter, an enum with no named members.
/// </summary>
public sealed class ScanParameters
{
    private ScanFilter filter;
    private int maxDepth;
    private string rootPath;
    private string pattern;
    private string outputPath;
    private long minSize;

    public ScanParameters()
    {
    }

    public ScanFilter Filter()
    {
        return filter;
    }

    public void Filter(ScanFilter value)
    {
        filter = value;
    }

    public int MaxDepth()
    {
        return maxDepth;
    }

    public void MaxDepth(int value)
    {
        maxDepth = value;
    }

    public string RootPath()
    {
        return rootPath;
    }

    public void RootPath(string value)
    {
        rootPath = value;
    }

    public string Pattern()
    {
        return pattern;
    }

    public void Pattern(string value)
    {
        pattern = value;
    }

    public string OutputPath()
    {
        return outputPath;
    }

    public void OutputPath(string value)
    {
        outputPath = value;
    }

    public long MinSize()
    {
        return minSize;
    }

    public void MinSize(long value)
    {
        minSize = value;
    }
}

/// <summary>The kind of filter a scan applies (nothing in the code names its values).</summary>
public enum ScanFilter
{
}
