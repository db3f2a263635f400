/*
 * Supplies a XAML markup extension that returns an array of every value of an enum type. The type
 * is given through the constructor or the EnumType setter, which rejects non-enum types. For a
 * nullable enum the returned array has one extra slot at the front.
 */
using System;
using System.Windows.Markup;

public sealed class EnumValuesExtension : MarkupExtension
{
    private Type enumType;

    public EnumValuesExtension()
    {
    }

    public EnumValuesExtension(Type enumType)
    {
        EnumType(enumType);
    }

    public Type EnumType()
    {
        return enumType;
    }

    public void EnumType(Type value)
    {
        // Only a changed value is checked. A null value is stored without a check, so ProvideValue
        // reports the missing type later.
        if (value != enumType)
        {
            if (value != null)
            {
                // A nullable enum such as a nullable form of some enum passes, because the check
                // is made on its underlying enum type.
                Type actualType = Nullable.GetUnderlyingType(value) ?? value;
                if (!actualType.IsEnum)
                {
                    throw new ArgumentException("Type must be for an Enum.");
                }
            }
            enumType = value;
        }
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        // EnumType must be set before the extension is evaluated.
        if (enumType == null)
        {
            throw new InvalidOperationException("The EnumType must be specified.");
        }

        Type actualType = Nullable.GetUnderlyingType(enumType) ?? enumType;
        Array values = Enum.GetValues(actualType);
        // When the stored type is not nullable, actualType equals it and the plain Enum.GetValues
        // array is returned.
        if (actualType == enumType)
        {
            return values;
        }

        // The array is still typed as the enum, so the leading slot holds the enum's zero value,
        // not null. For an enum with 3 values this gives 4 elements, and values 1 to 3 are copied
        // from index 1 on.
        Array valuesWithEmpty = Array.CreateInstance(actualType, values.Length + 1);
        values.CopyTo(valuesWithEmpty, 1);
        return valuesWithEmpty;
    }
}
