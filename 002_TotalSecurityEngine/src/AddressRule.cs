/*
 * Holds one address rule, made up of a rule ID, an allow flag and an address, and raises
 * OnPropertyChanged with the property's name whenever a property is set.
 */
using TotalSecurityEngine.Data;

public sealed class AddressRule : PropertyChanges
{
    private int _snRuleID;
    private bool _sbIsAllowed;
    private string _ssAddress;
    public int nRuleID { get { return _snRuleID; } set { _snRuleID = value; OnPropertyChanged("nRuleID"); } }
    public bool IsAllowed { get { return _sbIsAllowed; } set { _sbIsAllowed = value; OnPropertyChanged("IsAllowed"); } }
    public string sAddress { get { return _ssAddress; } set { _ssAddress = value; OnPropertyChanged("sAddress"); } }
}
