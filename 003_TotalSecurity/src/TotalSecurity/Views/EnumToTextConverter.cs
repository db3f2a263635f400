/*
 * Turns an enum value into display text for bindings. Null and non-enum values get fixed marker
 * strings, plain ints are read as risk levels, and a numeric parameter picks which attribute text
 * is used and whether it is passed through StringResources. Errors become marker strings instead
 * of exceptions.
 */
using System;
using System.Windows.Data;
using TotalSecurityEngine.Base;

namespace TotalSecurity.Views
{
    public sealed class EnumToTextConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An int is not an Enum, so risk levels that arrive as raw numbers take this branch
            // and are treated as RiskLevel. A failed conversion or lookup yields N/ENUM; null or
            // any other non-enum value yields N/A.
            if (value == null || !(value is Enum))
            {
                if (value is int)
                {
                    try
                    {
                        ProtectionEnums.RiskLevel riskLevel = (ProtectionEnums.RiskLevel)value;
                        return StringResources.GetString(EnumHelper.GetDescription(riskLevel));
                    }
                    catch (Exception)
                    {
                        return "N/ENUM";
                    }
                }
                return "N/A";
            }

            try
            {
                if (parameter != null)
                {
                    int displayMode = 1;
                    // TryParse sets displayMode to 0 when the parameter is not a number, which
                    // overwrites the initial 1 and sends the value to the default case. For
                    // example, "2" selects mode 2, while "abc" gives N/A.
                    Int32.TryParse(parameter.ToString(), out displayMode);

                    string displayText;
                    switch (displayMode)
                    {
                        // Modes 1, 2 and 4 look up the found text in StringResources; modes 3 and
                        // 5 return the AlternateValue text as it stands.
                        case 1:
                            displayText = StringResources.GetString(EnumHelper.GetDescription(value as Enum));
                            break;
                        case 2:
                            displayText = StringResources.GetString(EnumHelper.GetText<AlternateValueAttribute>(value as Enum));
                            break;
                        case 3:
                            displayText = EnumHelper.GetText<AlternateValueAttribute>(value as Enum);
                            break;
                        case 4:
                            displayText = StringResources.GetString(EnumHelper.GetText<LocalizedStringAttribute>(value as Enum));
                            break;
                        case 5:
                            displayText = EnumHelper.GetText<AlternateValueAttribute>(value as Enum);
                            break;
                        default:
                            displayText = "N/A";
                            break;
                    }
                    return displayText;
                }
                else
                {
                    // With no parameter, the result is the same as mode 1.
                    return StringResources.GetString(EnumHelper.GetDescription(value as Enum));
                }
            }
            catch (Exception)
            {
                // Any exception thrown during a lookup yields N/ERR instead of reaching the
                // binding.
                return "N/ERR";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // There is no reverse conversion: any value coming back from the target becomes null.
            return null;
        }
    }
}
