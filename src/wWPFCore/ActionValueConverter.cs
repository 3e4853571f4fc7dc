/*
 * Provides a binding converter that turns an enXapMngAction value into a Visibility.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using wWP7;

namespace wWPFCore
{
    #region ActionValueConverter
    /// <summary>
    /// Maps enXapMngAction to visibility, collapsing the element only for None.
    /// </summary>
    public class ActionValueConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
                return (enXapMngAction)value == enXapMngAction.None ? Visibility.Collapsed : Visibility.Visible;

            // A null value yields false, not a Visibility.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion runs one way only: a binding that writes back receives null.
            return null;
        }

        #endregion
    }
    #endregion

}
