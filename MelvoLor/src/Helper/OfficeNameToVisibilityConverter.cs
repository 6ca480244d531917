/*
 * Converts a file name to a Visibility for WPF bindings: Visible when its extension is .ppt or
 * .pptx, Hidden otherwise.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.IO;

namespace MelvoLor.Helper
{
    public class OfficeNameToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {

                // GetExtension keeps the leading dot, and the comparison is case-sensitive, so
                // "a.pptx" gives Visible but "A.PPTX" gives Hidden.
                var extension = Path.GetExtension(value.ToString());
                if (extension == ".ppt" || extension == ".pptx")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
            else
            {
                // A null value gives Hidden, which, unlike Collapsed, keeps the element's layout
                // space.
                return Visibility.Hidden;
            }
           
        }

        /// <summary>
        /// Only one-way bindings can use this converter, because ConvertBack throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
