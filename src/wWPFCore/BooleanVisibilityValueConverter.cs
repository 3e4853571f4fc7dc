/*
 * Maps a bool to Visibility for bindings: true gives Visible, while false or null gives Collapsed.
 * Going back, only Visible gives true.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace wWPFCore
{
    public class BooleanVisibilityValueConverter : IValueConverter
    {
        public BooleanVisibilityValueConverter()
        {
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A value that is not a bool throws InvalidCastException at the unboxing.
                return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = (Visibility)value;
            // Hidden and Collapsed both become false.
            return visibility == Visibility.Visible;
        }

        #endregion
    }
}
