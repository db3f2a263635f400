using System;

/// <summary>
/// Text attached to an enum member; each attribute below names what the text is for.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public abstract class EnumTextAttribute : Attribute
{
    protected EnumTextAttribute(string value)
    {
        this.Value = value;
    }

    public string Value { get; private set; }
}

/// <summary>The member's value as it is written to files, URLs and the wire.</summary>
public sealed class StringValueAttribute : EnumTextAttribute
{
    public StringValueAttribute(string value) : base(value) { }
}

/// <summary>The member's older or alternative text.</summary>
public sealed class AlternateValueAttribute : EnumTextAttribute
{
    public AlternateValueAttribute(string value) : base(value) { }
}

/// <summary>The string-resource key of the member's localised text.</summary>
public sealed class LocalizedStringAttribute : EnumTextAttribute
{
    public LocalizedStringAttribute(string value) : base(value) { }
}

/// <summary>The member's text as it is shown.</summary>
public sealed class DisplayTextAttribute : EnumTextAttribute
{
    public DisplayTextAttribute(string value) : base(value) { }
}

/// <summary>The string-resource key of the member's title.</summary>
public sealed class TitleKeyAttribute : EnumTextAttribute
{
    public TitleKeyAttribute(string value) : base(value) { }
}

/// <summary>The string-resource key of the member's description.</summary>
public sealed class DescriptionKeyAttribute : EnumTextAttribute
{
    public DescriptionKeyAttribute(string value) : base(value) { }
}

namespace cemkvsys
{
    /// <summary>The member's tag: a prompt origin's tracking tag, a database kind's file name, a status's string key.</summary>
    public sealed class TagAttribute : EnumTextAttribute
    {
        public TagAttribute(string value) : base(value) { }
    }

    /// <summary>The culture code of a language.</summary>
    public sealed class CultureCodeAttribute : EnumTextAttribute
    {
        public CultureCodeAttribute(string value) : base(value) { }
    }
}
