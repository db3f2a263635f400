/// <summary>
/// One scan as the scan history keeps it: when it ran, what it found and fixed, and its log.
/// </summary>
public sealed class ScanRecord
{
    public string sLastScanDate;
    public string sScanType;
    public string sLogPath;
    public string sTimeElapsed;
    public int nFoundItem;
    public int nTotalFixedCount;
    public int nCurrentFixedCount;
    public int nTotalFileScanned;
    public int nTotalExclude;
    public int nScanStatus;
    public int nLastScanState;
}
