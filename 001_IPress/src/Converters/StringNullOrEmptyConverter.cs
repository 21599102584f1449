/*
 * Reports whether a bound value is a null or empty string, optionally inverted, as the binding's
 * target type.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IPress.Converters
{
	public class StringNullOrEmptyConverter : IValueConverter
	{
		public StringNullOrEmptyConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var strValue = value as string;
			// Non-string values, including null, count as empty.
			var isNullOrEmpty = strValue != null ? string.IsNullOrEmpty(strValue) : true;
			var isInverted = (parameter as string)?.Equals("Inverted", StringComparison.InvariantCultureIgnoreCase) ?? false;
			// XOR applies the inversion: an empty string with "Inverted" gives false, and
			// ChangeType then yields "False" for a string target.
			return System.Convert.ChangeType(isNullOrEmpty ^ isInverted, targetType);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
