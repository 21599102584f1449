/*
 * Changes the casing of a bound string according to the converter parameter: "UPPER" or "LOWER",
 * matched regardless of case, upper- or lower-cases the value, while any other or null parameter
 * returns it unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace IPress.Converters
{
    public class TextCasingConverter : IValueConverter
    {
        public TextCasingConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String type = (String) parameter;
            String input = (String) value;
            switch (type?.ToUpper())
            {
                case "UPPER":
                    // A null value stays null.
                    return input?.ToUpper();
                case "LOWER":
                    return input?.ToLower();
                default:
                    return input;
            }
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new System.NotSupportedException();
    }
}
