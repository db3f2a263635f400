/// <summary>
/// One place a scan was asked to cover: a file, or a folder with the drive it lies on.
/// </summary>
public sealed class ScanEntry
{
    public bool IsFile { get; set; }

    public string Path { get; set; }

    public string DrivePath { get; set; }
}
