/// <summary>
/// Bundles an integer code, a text message and an untyped payload, each held in a field and read or
/// replaced through a same-named method pair.
/// </summary>
public sealed class ResultEnvelope
{
    private int code;

    private string text;

    private object payload;

    public int Code()
    {
        return this.code;
    }

    public void Code(int value)
    {
        this.code = value;
    }

    public string Text()
    {
        return this.text;
    }

    public void Text(string value)
    {
        this.text = value;
    }

    public object Payload()
    {
        return this.payload;
    }

    public void Payload(object value)
    {
        this.payload = value;
    }
}
