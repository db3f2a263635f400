/*
 * Attribute holding one constructor-supplied string, returned unchanged by GetTagValue.
 */
using System;

internal sealed class StringTagAttribute : Attribute
{
    private string value;

    public StringTagAttribute(string value)
    {
        this.value = value;
    }

    public string GetTagValue()
    {
        return this.value;
    }
}
