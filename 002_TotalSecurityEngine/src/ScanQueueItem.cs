/*
 * Holds one queued scan entry for data binding. The entry has a selection flag, a queue ID, a
 * name, a date, restore paths, an MD5-based name, a location and a scan area type.
 */
using TotalSecurityEngine.Base;
using TotalSecurityEngine.Data;

public sealed class ScanQueueItem : PropertyChanges
{
    /// <summary>
    /// Each setter below stores its value and then raises OnPropertyChanged with that property's
    /// exact name, so bound views refresh. The event fires even when the new value equals the old
    /// one.
    /// </summary>
    private bool _sbSelected;
    private int _siQID;
    private string _ssQname;
    private string _ssQDate;
    private string _ssQResotePath;
    private string _ssQMD5Name;
    private string _ssQLoc;
    private cEnums.eScanAreas _seQType;
    private string _ssQResoteFullPath;
    public bool IsSelected { get { return _sbSelected; } set { _sbSelected = value; OnPropertyChanged("IsSelected"); } }
    public int QueueId { get { return _siQID; } set { _siQID = value; OnPropertyChanged("QueueId"); } }
    public string sQname { get { return _ssQname; } set { _ssQname = value; OnPropertyChanged("sQname"); } }
    public string sQDate { get { return _ssQDate; } set { _ssQDate = value; OnPropertyChanged("sQDate"); } }
    public string sQResotePath { get { return _ssQResotePath; } set { _ssQResotePath = value; OnPropertyChanged("sQResotePath"); } }
    public string sQMD5Name { get { return _ssQMD5Name; } set { _ssQMD5Name = value; OnPropertyChanged("sQMD5Name"); } }
    public string Location { get { return _ssQLoc; } set { _ssQLoc = value; OnPropertyChanged("Location"); } }
    public cEnums.eScanAreas sQType { get { return _seQType; } set { _seQType = value; OnPropertyChanged("sQType"); } }
    public string sQResoteFullPath { get { return _ssQResoteFullPath; } set { _ssQResoteFullPath = value; OnPropertyChanged("sQResoteFullPath"); } }
    /// <summary>
    /// Leaves every field at its default value: false, 0, null strings and the enum's zero value.
    /// </summary>
    public ScanQueueItem()
    {
    }
}
