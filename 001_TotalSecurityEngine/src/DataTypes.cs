/*
 * Defines two bindable records on top of PropertyChanges. ScanResultItem holds one scan result: a
 * selection flag, an id, a name, a date, two restore paths, a hash-based name, a location and a
 * scan area. AddressRule holds an id, an allow flag and an address. Every setter stores the value
 * first and then calls the inherited cqv with the property's exact name. There is no equality
 * check, so assigning an unchanged value still makes the call.
 */
using System.Xml.Serialization;
using TotalSecurityEngine.Data;
using TotalSecurityEngine.Base;

/// <summary>
/// Several public property names differ from their private fields, such as sQname over name and
/// sQType over scanType. Outside code can only use the property names.
/// </summary>
public sealed class ScanResultItem : PropertyChanges
{
    #region Attrib Decl

    private bool isSelected;

    private int scanId;

    private string name;

    private string date;

    private string restorePath;

    private string md5Name;

    private string location;

    private cEnums.eScanAreas scanType;

    private string restoreFullPath;

    #endregion

    #region Constructor

    public ScanResultItem()
    {

    }

    #endregion

    #region Public Accessable Properties Decl

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
            // The string passed must stay equal to the property name; renaming the property
            // without changing the string breaks that match.
            cqv("IsSelected");
        }
    }
 
    public int ScanId
    {
        get
        {
            return scanId;
        }
        set
        {
            scanId = value;
            cqv("ScanId");
        }
    }

    public string sQname
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
            // The literal is the property name sQname, not the field name.
            cqv("sQname");
        }
    }

    public string sQDate
    {
        get
        {
            return date;
        }
        set
        {
            date = value;
            cqv("sQDate");
        }
    }

    public string sQResotePath
    {
        get
        {
            return restorePath;
        }
        set
        {
            restorePath = value;
            cqv("sQResotePath");
        }
    }

    public string sQMD5Name
    {
        get
        {
            return md5Name;
        }
        set
        {
            md5Name = value;
            cqv("sQMD5Name");
        }
    }

    public string Location
    {
        get
        {
            return location;
        }
        set
        {
            location = value;
            cqv("Location");
        }
    }

    /// <summary>
    /// Holds a cEnums.eScanAreas value and is the enum's zero value until assigned.
    /// </summary>
    public cEnums.eScanAreas sQType
    {
        get
        {
            return scanType;
        }
        set
        {
            scanType = value;
            cqv("sQType");
        }
    }

    public string sQResoteFullPath
    {
        get
        {
            return restoreFullPath;
        }
        set
        {
            restoreFullPath = value;
            // Like every other setter here, this one fires even when the new path equals the old
            // one.
            cqv("sQResoteFullPath");
        }
    }

    #endregion
}

/// <summary>
/// Follows the same pattern as ScanResultItem: each setter writes its field and then passes its own
/// property name to cqv.
/// </summary>
public sealed class AddressRule : PropertyChanges
{
    #region Attrib Decl

    private int ruleId;

    private bool isAllowed;

    private string address;

    #endregion

    #region Constructor

    public AddressRule()
    {

    }

    #endregion

    #region Public Accessable Properties Decl

    public int nRuleID
    {
        get
        {
            return ruleId;
        }
        set
        {
            ruleId = value;
            // nRuleID starts at 0 and sAddress at null; nothing here checks uniqueness or address
            // format.
            cqv( "nRuleID");
        }
    }

    public bool IsAllowed
    {
        get
        {
            return isAllowed;
        }
        set
        {
            isAllowed = value;
            cqv( "IsAllowed" );
        }
    }

    public string sAddress
    {
        get
        {
            return address;
        }
        set
        {
            address = value;
            cqv("sAddress" );
        }
    }

    #endregion

}
