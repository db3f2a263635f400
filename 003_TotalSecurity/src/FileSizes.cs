/// <summary>
/// Holds one 32-bit and one 64-bit size, each read by a parameterless method and set by a
/// same-named overload that takes the value.
/// </summary>
public sealed class FileSizes
{
    private uint size;

    private ulong longSize;

    public uint Size()
    {
        return this.size;
    }

    public void Size(uint value)
    {
        this.size = value;
    }

    public ulong LongSize()
    {
        return this.longSize;
    }

    public void LongSize(ulong value)
    {
        this.longSize = value;
    }
}
