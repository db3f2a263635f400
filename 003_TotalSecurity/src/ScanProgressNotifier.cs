/// <summary>
/// Bindable scan text; setters raise property-change notifications through the base class.
/// </summary>
public sealed class ScanProgressNotifier : KeyLookupBase
{
    private string _initialize;

    private string _resume;

    public string Initialize_Scan
    {
        get { return _initialize; }
        set
        {
            _initialize = value;
            this.NotifyPropertyChanged("Initialize_Scan");
        }
    }

    public string Resume
    {
        get { return _resume; }
        set
        {
            _resume = value;
            this.NotifyPropertyChanged("Objects_Scaned");
        }
    }
}
