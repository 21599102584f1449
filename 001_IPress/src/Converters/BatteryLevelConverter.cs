/*
 * Maps a battery level reported by the terminal to the name of an image file for a Xamarin.Forms
 * binding; conversion is one-way only.
 */
using System;
using System.Globalization;

using Zenmebex.Communication.BluetoothLE.TerminalIO;

using Xamarin.Forms;

namespace IPress.Converters
{
    public class BatteryLevelConverter : IValueConverter
    {
        public BatteryLevelConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is cast directly, so anything that is not a BatteryLevel throws rather
            // than reaching the default case.
            switch ((BatteryLevel)value)
            {
            case BatteryLevel.Level80To100:
                return "ic_battery_full.png";
            // Both bands below 40 share one icon.
            case BatteryLevel.Level0To20:
            case BatteryLevel.Level20To40:
                return "ic_battery_few.png";
            case BatteryLevel.Level40To60:
                return "ic_battery_half.png";
            case BatteryLevel.Level60To80:
                return "ic_battery_most.png";
            case BatteryLevel.Unknown:
                break;
            default:
                break;
            }

            // Unknown and unlisted levels yield null, so the bound image shows nothing.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
