using TotalSecurityEngine.Base;

/// <summary>Holds the current licence details.</summary>
public sealed class Registration
{
    private RegDetails details = new RegDetails();

    public RegDetails GetDetails()
    {
        return this.details;
    }

    public void SetDetails(RegDetails value)
    {
        this.details = value ?? new RegDetails();
    }
}
