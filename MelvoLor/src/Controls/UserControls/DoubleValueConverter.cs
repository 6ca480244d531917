/*
 * Converts between a bound double and its text for WPF bindings: Convert returns the value's
 * ToString text, and ConvertBack parses text back to a double. In either direction a failure is
 * logged and a zero fallback is returned instead of throwing.
 */
using System.Windows.Data;
using System;
using System.Globalization;

namespace MelvoLor.Controls.UserControls
{
    [ValueConversion(typeof(double), typeof(string))]
    public class DoubleValueConverter : IValueConverter
    {

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value throws here, so it falls into the catch and the binding shows "0".
                return value.ToString();
            }
            catch (System.Exception e)
            {
                GlobalMethods.LogError("Convert", e);
                return "0";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // double.Parse uses the current thread culture, not the culture argument, so the
                // decimal separator follows the system settings.
                return double.Parse((string)value);
            }
            catch (System.Exception e)
            {
                GlobalMethods.LogError("ConvertBack", e);
                return 0;
            }
        }

        #endregion
    }
}
