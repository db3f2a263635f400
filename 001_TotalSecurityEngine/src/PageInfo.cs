/// <summary>
/// Holds a page's integer code and its name, label and description strings behind plain getter and
/// setter pairs that do no validation or conversion.
/// </summary>
public sealed class PageInfo
{
	private int code;
	private string name;
	private string label;
	private string description;

	public int GetCode()
	{
		return code;
	}

	public void SetCode(int value)
	{
		code = value;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public string GetDescription()
	{
		return description;
	}

	public void SetDescription(string value)
	{
		description = value;
	}
}
