using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace wWPFCore {
	// A MultiValueConverter for two boolean properties
	public class IsEnabledConv : System.Windows.Data.IMultiValueConverter {

		// A method to create a boolean "and"
		public Object Convert(Object[] values, Type targetType, Object parameter,
							System.Globalization.CultureInfo culture) {
			try {
				// Needs at least two bool values. A missing, null or non-bool entry makes the
				// result false. Any further values are ignored.
				bool b0 = (bool)values[0];
				bool b1 = (bool)values[1];
				return (b0 & b1);
			} catch { return false; }
		}

		// Doesn't apply in our scenario, so just return a null array.
		public object[] ConvertBack(object value, Type[] targetTypes, 
							object parameter,
							System.Globalization.CultureInfo culture) {
			return null;
		}
	}

}
