/// <summary>
/// Holds a single string value that the resData property reads and replaces without checks.
/// </summary>
public sealed class ResourceData
{
    string resourceData;

    public ResourceData()
    {
    }
    public string resData
    {
        get
        {
            return this.resourceData;
        }
        set
        {
            this.resourceData = value;
        }
    }
}
