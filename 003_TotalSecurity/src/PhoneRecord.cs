/*
 * Pairs an integer id, exposed as PID, with a list of CountryInfo entries; both properties store
 * and return their value with no checks.
 */
using System.Collections.Generic;

public sealed class PhoneRecord
{
    private int id;

    private List<CountryInfo> phoneDetails;
    public int PID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }
    public List<CountryInfo> PhoneDetails
    {
        get
        {
            return phoneDetails;
        }
        set
        {
            phoneDetails = value;
        }
    }
}
