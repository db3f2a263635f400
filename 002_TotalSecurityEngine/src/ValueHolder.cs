public sealed class ValueHolder
{
    private string CopyData;

    public ValueHolder()
    {
    }

    public string Text
    {
        get
        {
            return CopyData;
        }
        set
        {
            CopyData = value;
        }
    }
}
