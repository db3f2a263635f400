/// <summary>
/// Holds two text values and, on every assignment, raises a change notification named after that
/// property through the base class's OnPropertyChanged.
/// </summary>
public sealed class ScanProgressNotifier : TotalSecurityEngine.Data.PropertyChanges
{
    private string _initialize;

    private string _resume;

    public string Initialize_Scan
    {
        get { return _initialize; }
        set
        {
            _initialize = value;
            this.OnPropertyChanged("Initialize_Scan");
        }
    }

    public string Resume
    {
        get { return _resume; }
        set
        {
            _resume = value;
            this.OnPropertyChanged("Resume");
        }
    }
}
