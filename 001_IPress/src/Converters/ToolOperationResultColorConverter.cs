using System;
using System.Globalization;
using Xamarin.Forms;

namespace IPress.Converters
{
	/// <summary>
	/// Gives green for a successful operation result (0), red for a failed one, the default colour for none.
	/// </summary>
	public class ToolOperationResultColorConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int result)
			{
				return result == 0 ? Color.Green : Color.Red;
			}
			return Color.Default;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
