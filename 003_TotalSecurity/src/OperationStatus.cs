using TotalSecurityEngine.Base;

/// <summary>
/// One report of a database update: its phase and a code.
/// </summary>
public sealed class OperationStatus
{
    private cEnumsAll.InstallPhase _kind;

    private int _code;

    public cEnumsAll.InstallPhase GetKind()
    {
        return _kind;
    }

    public void SetKind(cEnumsAll.InstallPhase value)
    {
        _kind = value;
    }

    public int GetCode()
    {
        return _code;
    }

    public void SetCode(int value)
    {
        _code = value;
    }
}
