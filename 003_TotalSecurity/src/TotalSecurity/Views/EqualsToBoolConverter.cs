using System;
using System.Linq;
using System.Windows.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Convert an Object to a Boolean by checking if the value is equal to the converter parameter
    /// return true if the values are equal, this is used with RadioButton using 
    /// the IsChecked sets from Nullable Boolean to Boolean
    /// </summary>
    public sealed class EqualsToBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object val, Type targetType, object param, System.Globalization.CultureInfo cultureInfo)
        {
            // A missing value or parameter never counts as a match.
            if (val == null || param == null)
            {
                return false;
            }

            string objValue = val.ToString();
            string paramValue = param.ToString();

            // Compares the string forms, case-sensitively: an enum value Red matches the parameter
            // "Red", and the number 1 matches "1".
            return objValue == paramValue;
        }

        public object ConvertBack(object val, Type targetType, object param, System.Globalization.CultureInfo cultureInfo)
        {
            // Checked gives back the parameter; unchecked or null leaves the source as it is, so an
            // unchecked sibling doesn't overwrite the value just chosen.
            if (System.Convert.ToBoolean(val))
            {
                return param;
            }
            else
            {
                return Binding.DoNothing;
            }
        }
    }
}
