/*
 * A XAML markup extension that yields the numeric value of the enum passed to its constructor,
 * converted with Convert.ToInt32. Anything that is not an enum, including null, yields 0.
 */
using System;
using System.Windows.Markup;

public sealed class EnumValueExtension : MarkupExtension
    {
        private object wrappedValue;

        public EnumValueExtension(object property)
        {
            SetWrappedValue(property);
        }

        public object GetWrappedValue()
        {
            return wrappedValue;
        }

        public void SetWrappedValue(object p_value)
        {
            wrappedValue = p_value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (GetWrappedValue() != null && GetWrappedValue() is Enum)
                return Convert.ToInt32(GetWrappedValue());
            return 0;
        }
    }
