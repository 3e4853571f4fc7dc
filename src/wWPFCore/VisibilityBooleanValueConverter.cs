/*
 * Converts between a Visibility and a bool for data binding, with an optional string parameter
 * that inverts the result in both directions.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace wWPFCore
{
    public class VisibilityBooleanValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                bool invert;
                // Any parameter that is not "true" or "false", including null, leaves invert
                // false.
                bool.TryParse(parameter as string, out invert);
                var visibility = (Visibility)value;

                // For example, Hidden with no parameter gives false, and with "true" it gives
                // true. A null value skips this and returns false.
                return invert ? !(visibility == Visibility.Visible) : visibility == Visibility.Visible;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A parameter of "true" inverts, as in Convert; false maps to Collapsed, never Hidden.
            if (value != null)
            {
                bool invert;
                bool.TryParse(parameter as string, out invert);
                // For example, true with the parameter "true" equals invert, so the result is
                // Collapsed.
                return (bool)value != invert ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }
    }
}
