/*
 * Maps an UpdateDetails XML root with one DatabaseUpdates child, which holds the Update elements;
 * Databases is null until it is assigned.
 */
using System.Xml.Serialization;


[XmlRoot("UpdateDetails")]
public sealed class UpdateDetails
{
	// Methods
    public UpdateDetails ()
    {
    }

	// Properties
	[XmlElement("DatabaseUpdates")]
	public DatabaseUpdates Databases
	{
        get
        {
            return this.databases;
        }
        set
        {
            this.databases = value;
        }
	}

	// Fields
	private DatabaseUpdates databases;
}
