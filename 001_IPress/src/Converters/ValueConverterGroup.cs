/*
 * Chains value converters so that one binding can apply several in sequence.
 */
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IPress.Converters
{
    public class ValueConverterGroup : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each converter's output feeds the next in list order, all with the same target type
            // and parameter; an empty group returns the value unchanged.
            return this.Aggregate(value, (current, converter) =>
                                  converter.Convert(current, targetType, parameter, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
