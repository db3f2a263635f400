using System;

/// <summary>
/// Attaches help text to an enum member, read back through GetHelpText.
/// </summary>
internal sealed class EnumHelpAttribute : Attribute
{
    private string helpText;

    public EnumHelpAttribute(string helpText)
    {
        this.helpText = helpText;
    }

    public string GetHelpText()
    {
        return this.helpText;
    }
}
