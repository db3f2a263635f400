/// <summary>
/// Plain holder for a country's ISO code, name and phone string; the properties store and return
/// values with no checks or change notification.
/// </summary>
public sealed class CountryInfo
{
#region Constructors and Destructors

	public CountryInfo() { }
	
	#endregion

	#region Public Properties

	public string CountryISO
	{
		get
		{
			return _CountryISO;
		}
		set
		{
			_CountryISO = value;
		}
	}
	public string Country
	{
		get
		{
			return _Country;
		}
		set
		{
			_Country = value;
		}
	}

	public string Phone
	{
		get
		{
			return _Phone;
		}
		set
		{
			_Phone = value;
		}
	}

#endregion

	#region Private Data Members

	private string _CountryISO;
	private string _Country;
	private string _Phone;

	#endregion
}
