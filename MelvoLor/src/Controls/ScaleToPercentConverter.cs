/*
 * Shows a zoom scale as a whole percent, truncated toward zero (1.257 gives 125), and divides by
 * 100 when converting back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MelvoLor.Controls
{
    public class ScaleToPercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)(int)((double)value * 100);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value / 100;
        }
    }
}
