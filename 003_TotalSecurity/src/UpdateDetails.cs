using System.Xml.Serialization;

/// <summary>
/// Root element of the update details XML
/// </summary>
[XmlRoot(ElementName = "UpdateDetails")]
public sealed class UpdateDetails
{
    private DatabaseUpdates _databaseUpdates;

    /// <summary>
    /// Stays null when the XML has no DatabaseUpdates element.
    /// </summary>
    [XmlElement(ElementName = "DatabaseUpdates")]
    public DatabaseUpdates DatabaseUpdates
    {
        get { return _databaseUpdates; }
        set { _databaseUpdates = value; }
    }
}
