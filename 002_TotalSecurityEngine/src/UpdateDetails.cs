/*
 * Wraps one UpdateRecord under an XML root element named UpdateDetails, read and replaced only
 * through GetUpdateRecord and SetUpdateRecord.
 */
using System.Xml.Serialization;

[XmlRoot(ElementName="UpdateDetails")]
public sealed class UpdateDetails
{
    private UpdateRecord _SMAlert;

    public UpdateDetails()
    {
    }

    public UpdateRecord GetUpdateRecord()
    {
        UpdateRecord lito2 = this._SMAlert;
        return lito2;
    }

    public void SetUpdateRecord(UpdateRecord value)
    {
        this._SMAlert = value;
    }
}
