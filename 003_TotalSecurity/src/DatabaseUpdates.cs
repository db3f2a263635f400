using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// List of database updates read from the update details XML
/// </summary>
[XmlRoot(ElementName = "DatabaseUpdates")]
public sealed class DatabaseUpdates
{
    private List<TotalSecurityEngine.Updator.cDBUpdate> _updates;

    /// <summary>
    /// Each repeated Update element becomes one list entry, with no wrapper element around them.
    /// </summary>
    [XmlElement(ElementName = "Update")]
    public List<TotalSecurityEngine.Updator.cDBUpdate> Updates
    {
        get { return _updates; }
        set { _updates = value; }
    }
}
