/*
 * An attribute holding a name fixed at construction, returned by GetBindingName, plus an optional
 * Alias that can be set at any time.
 */
using System;

internal sealed class BindingNameAttribute : Attribute
{
    private string name;

    private string alias;

    public BindingNameAttribute(string data)
    {
        name = data;
    }

    public string GetBindingName()
    {
        return name;
    }

    public string Alias
    {
        get
        {
            return alias;
        }
        set
        {
            alias = value;
        }
    }
}
