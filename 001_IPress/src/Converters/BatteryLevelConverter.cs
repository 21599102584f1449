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
            switch ((BatteryLevel)value)
            {
            case BatteryLevel.Charging:
                return "ic_battery_charging.png";
            case BatteryLevel.Full:
                return "ic_battery_full.png";
            case BatteryLevel.Quarter:
                return "ic_battery_few.png";
            case BatteryLevel.Half:
                return "ic_battery_half.png";
            case BatteryLevel.ThreeQuarter:
                return "ic_battery_most.png";
            case BatteryLevel.Unknown:
                break;
            default:
                break;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
