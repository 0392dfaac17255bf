/*
 * Binding converter that raises a numeric value to the power 1.4, so larger inputs grow faster.
 * Only the forward direction is supported, as ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace FenteTro
{
    [ValueConversion(typeof(double), typeof(double))]
    public class ScrollBarThumbSizeConverter : IValueConverter {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Any value whose string form parses as a double works; for example, 100 becomes about
            // 631.
            double input = Double.Parse(value.ToString());

            try {
                input = Math.Pow(input, 1.4);
            } catch (Exception e) {
                e.ToString();
                //Do nothing
            }

            return input;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }

        #endregion
    }
}
