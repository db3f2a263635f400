/// <summary>
///     Product details
/// </summary>
public sealed class ProductDetails
{
    /// <summary>
    /// Each string field stays null until its setter is called. No getter swaps null for an empty
    /// string, so a caller reading an unset value gets null.
    /// </summary>
    private string accountName;
    private string accountEmail;
    private string companyName;
    private string contactName;
    private string contactEmail;
    private string contactPhone;
    private string address;
    private string city;
    private string country;
    private string postalCode;
    /// <summary>
    /// The product key is held exactly as given, with no trimming or format check, and
    /// GetProductKey returns it unchanged.
    /// </summary>
    private string productKey;
    private string productName;
    private string productVersion;
    private string productLanguage;
    /// <summary>
    /// licenseCount starts at 0. SetLicenseCount accepts any int, including zero and negatives,
    /// because nothing here limits the range.
    /// </summary>
    private int licenseCount;
    /// <summary>
    /// trialDays also starts at 0 with no range check, so a stored 0 cannot be told apart from a
    /// value that was never set.
    /// </summary>
    private int trialDays;
    private string referenceNumber;
    private string supportUrl;
    private string purchaseOrder;
    private string region;
    private string timeZone;
    private string userAgent;

    /// <summary>
    /// Each getter returns its field directly and each setter overwrites it, so the last call wins
    /// and setting the same value twice changes nothing.
    /// </summary>
    public string GetAccountName()
    {
        return accountName;
    }

    public void SetAccountName(string value)
    {
        accountName = value;
    }

    public string GetAccountEmail()
    {
        return accountEmail;
    }

    /// <summary>
    /// No setter checks its input. An email, phone number, postal code or address is kept exactly
    /// as passed, including null or an empty string.
    /// </summary>
    public void SetAccountEmail(string value)
    {
        accountEmail = value;
    }

    public string GetCompanyName()
    {
        return companyName;
    }

    public void SetCompanyName(string value)
    {
        companyName = value;
    }

    public string GetContactName()
    {
        return contactName;
    }

    public void SetContactName(string value)
    {
        contactName = value;
    }

    public string GetContactEmail()
    {
        return contactEmail;
    }

    public void SetContactEmail(string value)
    {
        contactEmail = value;
    }

    public string GetContactPhone()
    {
        return contactPhone;
    }

    public void SetContactPhone(string value)
    {
        contactPhone = value;
    }

    public string GetAddress()
    {
        return address;
    }

    public void SetAddress(string value)
    {
        address = value;
    }

    public string GetCity()
    {
        return city;
    }

    public void SetCity(string value)
    {
        city = value;
    }

    public string GetCountry()
    {
        return country;
    }

    public void SetCountry(string value)
    {
        country = value;
    }

    public string GetPostalCode()
    {
        return postalCode;
    }

    public void SetPostalCode(string value)
    {
        postalCode = value;
    }

    public string GetProductKey()
    {
        return productKey;
    }

    public void SetProductKey(string value)
    {
        productKey = value;
    }

    public string GetProductName()
    {
        return productName;
    }

    public void SetProductName(string value)
    {
        productName = value;
    }

    /// <summary>
    /// The version is kept as text and nothing here parses it, so a value such as 1.10 is held
    /// exactly as written.
    /// </summary>
    public string GetProductVersion()
    {
        return productVersion;
    }

    public void SetProductVersion(string value)
    {
        productVersion = value;
    }

    public string GetProductLanguage()
    {
        return productLanguage;
    }

    public void SetProductLanguage(string value)
    {
        productLanguage = value;
    }

    public int GetLicenseCount()
    {
        return licenseCount;
    }

    public void SetLicenseCount(int value)
    {
        licenseCount = value;
    }

    public int GetTrialDays()
    {
        return trialDays;
    }

    public void SetTrialDays(int value)
    {
        trialDays = value;
    }

    public string GetReferenceNumber()
    {
        return referenceNumber;
    }

    public void SetReferenceNumber(string value)
    {
        referenceNumber = value;
    }

    public string GetSupportUrl()
    {
        return supportUrl;
    }

    /// <summary>
    /// The support URL is stored as plain text without being parsed, so a malformed address is
    /// accepted here.
    /// </summary>
    public void SetSupportUrl(string value)
    {
        supportUrl = value;
    }

    public string GetPurchaseOrder()
    {
        return purchaseOrder;
    }

    public void SetPurchaseOrder(string value)
    {
        purchaseOrder = value;
    }

    public string GetRegion()
    {
        return region;
    }

    public void SetRegion(string value)
    {
        region = value;
    }

    public string GetTimeZone()
    {
        return timeZone;
    }

    /// <summary>
    /// Time zone and region are free text, and nothing here checks them against any list of known
    /// values.
    /// </summary>
    public void SetTimeZone(string value)
    {
        timeZone = value;
    }

    public string GetUserAgent()
    {
        return userAgent;
    }

    public void SetUserAgent(string value)
    {
        userAgent = value;
    }
}
