using System;
using System.Windows.Data;

namespace TotalSecurity.Views
{
    /// <summary>
    /// Scales a numeric value down to a tenth of it, truncated to a whole number
    /// </summary>
    public sealed class ScaleDownConverter : IValueConverter
    {

        #region Constructor
        public ScaleDownConverter()
        {

        }
        #endregion

        #region Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double number = System.Convert.ToDouble(value);

            int scaled = (int)(number * 0.1);

            return scaled;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

}
