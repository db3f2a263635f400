/*
 * Maps a DatabaseUpdates XML root whose repeated Update elements deserialize into the Updates list
 * of cDBUpdate. The backing field has no initializer, so Updates is null until it is assigned.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using TotalSecurityEngine.Updator;


[XmlRoot("DatabaseUpdates")]
public sealed class DatabaseUpdates
{
	// Methods
    public DatabaseUpdates ()
    {
    }


	// Properties
	[XmlElement("Update")]
	public List<cDBUpdate> Updates
	{
        get
        {
            return this.updates;
        }
        set
        {
            this.updates = value;
        }
	}

	// Fields
	private List<cDBUpdate> updates;
}
