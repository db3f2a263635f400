/*
 * Holds one purchase record as ten string properties, each reading and writing its own private
 * field with no validation or conversion.
 */
using System;

public sealed class PurchaseRecord
{
    /// <summary>
    /// ProductName is backed by _cn, UserId by _uid and DeviceId by _dvid; the other fields match
    /// their property names.
    /// </summary>
    private String _uid;
    private string _dvid;
    private string _cn;
    private string _OrderId;
    private string _CheckoutId;
    private string _PlanId;
    private string _CustomerEmail;
    private string _CountryCode;
    private string _OrderDate;
    private string _NextCheckDate;

    public string UserId
    {
        get { return _uid; }
        set { _uid = value; }
    }
    public string DeviceId
    {
        get { return _dvid; }
        set { _dvid = value; }
    }
    public string ProductName
    {
        get { return _cn; }
        set { _cn = value; }
    }
    public string OrderId
    {
        get { return _OrderId; }
        set { _OrderId = value; }
    }

    public string CheckoutId
    {
        get { return _CheckoutId; }
        set { _CheckoutId = value; }
    }

    public string PlanId
    {
        get { return _PlanId; }
        set { _PlanId = value; }
    }
    public string CustomerEmail
    {
        get { return _CustomerEmail; }
        set { _CustomerEmail = value; }
    }

    public string CountryCode
    {
        get { return _CountryCode; }
        set { _CountryCode = value; }
    }

    /// <summary>
    /// OrderDate and NextCheckDate are plain strings, so any date format and parsing are left to
    /// callers.
    /// </summary>
    public string OrderDate
    {
        get { return _OrderDate; }
        set { _OrderDate = value; }
    }

    public string NextCheckDate
    {
        get { return _NextCheckDate; }
        set { _NextCheckDate = value; }
    }


}
