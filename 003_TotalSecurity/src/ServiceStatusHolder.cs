/*
 * Holds three plain values, an active state, a label and a flag, each read and written through its
 * own get and set pair with no checks or locking.
 */
using TotalSecurityEngine.Base;

public sealed class ServiceStatusHolder 
{
    private bool active;
    private string label;

    private bool flag;

    public ServiceStatusHolder( )
    {
   }

    public bool GetActive()
    {
        return active;
    }

    public void SetActive(bool value)
    {
        active = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }

    public bool GetFlag()
    {
        return flag;
    }
  
    public void SetFlag(bool value)
    {
        flag = value;
    }
}
