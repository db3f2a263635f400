using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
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

    public RegDetails CreateDetails()
    {
        return new RegDetails();
    }

    /// <summary>Keeps the details and saves them (registry value "regdetails").</summary>
    public void SaveDetails(RegDetails value)
    {
        this.SetDetails(value);
        RegionCatalog.SetRegistryValue("regdetails", BinarySerializer.Serialize(this.details), Microsoft.Win32.RegistryValueKind.Binary);
    }

    /// <summary>
    /// Saves the product details the licence server gives: the server's date (the local date when
    /// it can't be reached) becomes the saved details' reference date, the day the days remaining
    /// count to.
    /// </summary>
    public void SaveProductDetails(string json)
    {
        DateTime date;
        if (DateTime.TryParse(json, out date))
        {
            this.details.SetReferenceDate(date);
            this.SaveDetails(this.details);
        }
    }

    /// <summary>The UI's free-plan (PDL) details; null until loaded or when none is saved.</summary>
    public FreePlanDetails FreePlan;

    /// <summary>The account's subscription details; nothing in the code sets them, so null.</summary>
    public AccountDetails AccountDetails;

    /// <summary>Reads the saved details again (registry value "regdetails"); none saved: a trial.</summary>
    public void Reload()
    {
        this.SetDetails(Load<RegDetails>("regdetails"));
    }

    /// <summary>Reads the saved free plan (registry value "freeplan").</summary>
    public void LoadFreePlan()
    {
        this.FreePlan = Load<FreePlanDetails>("freeplan");
    }

    /// <summary>Saves the free plan (registry value "freeplan", as LoadFreePlan reads it).</summary>
    public void SaveFreePlan(byte[] data)
    {
        RegionCatalog.SetRegistryValue("freeplan", data, Microsoft.Win32.RegistryValueKind.Binary);
    }

    /// <summary>
    /// The account's device flag (registry value "accountflag"); the UI shows My Account when it is 1.
    /// Nothing in the code writes it.
    /// </summary>
    public short GetAccountFlag()
    {
        return RegionCatalog.GetRegistryValue<short>("accountflag", 0);
    }

    private static T Load<T>(string name) where T : class
    {
        byte[] data = RegionCatalog.GetRegistryValue<byte[]>(name, null);
        if (data == null)
            return null;
        try
        {
            using (MemoryStream stream = new MemoryStream(data))
                return (T)new BinaryFormatter().Deserialize(stream);
        }
        catch (Exception ex)
        {
            RegionCatalog.Logger.LogError("Registration|Load|" + name, ex);
            return null;
        }
    }
}
