using System;
using System.Globalization;
using Xamarin.Forms;

namespace IPress.Converters
{
	/// <summary>
	/// Gives the colour passed as parameter for true, transparent for false.
	/// </summary>
	public class BooleanColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is bool b && b && parameter is Color color ? color : Color.Transparent;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
