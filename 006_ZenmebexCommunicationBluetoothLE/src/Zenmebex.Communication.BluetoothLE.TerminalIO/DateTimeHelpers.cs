/*
 * Turns raw byte arrays into DateTime values. It handles a four-byte Unix timestamp, converted to
 * local time, and ASCII date and time strings in ddMMyy and HHmmss form.
 * GetDateTimeFromDDMMYYhhmmss combines those two strings into one value, or null.
 */
using Zenmebex.Communication.BluetoothLE.TerminalIO.DataStructure;
using System;
using System.Globalization;
using System.Linq;

namespace Zenmebex.Communication.BluetoothLE.TerminalIO
{
    public static class DateTimeHelpers
    {
        #region Unix-Time
        private static readonly DateTime _unixTimestampEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime UnixTimestampEpoch
        {
            get { return _unixTimestampEpoch; }
        }

        /// <summary>
        /// Reads the first four bytes with BitConverter, in the machine's byte order, as seconds
        /// since the UTC epoch. For example, 86400 gives 2 January 1970 00:00 UTC before the shift
        /// to local time. Fewer than four bytes makes BitConverter throw.
        /// </summary>
        public static DateTime GetDateFromUnixTimeStamp(byte[] input)
        {
            UInt32 timeStamp = BitConverter.ToUInt32(input, 0);

            DateTime result = UnixTimestampEpoch;
            result = result.AddSeconds(timeStamp);
            return result.ToLocalTime();
        }
        #endregion

        public static DateTime? GetDateFromDDMMYY(byte[] input)
        {
            string strInput;
            DateTime result;
            // All-zero input, including an empty array, returns null before decoding. Otherwise
            // the ASCII text must match ddMMyy exactly: 050321 gives 5 March 2021, and any other
            // length or a non-digit gives null.
            if (input.All(x => x == 0) || !EncodingHelper.TryGetString(input, EncodingType.ASCII, out strInput) || !DateTime.TryParseExact(strInput, "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return null;
            return result;
        }
        public static DateTime? GetTimeFromHHMMSS(byte[] input)
        {
            string strInput;
            DateTime result;
            // Follows the same rules with a 24-hour HHmmss pattern. The parsed value carries the
            // current date, which the caller below ignores.
            if (input.All(x => x == 0) || !EncodingHelper.TryGetString(input, EncodingType.ASCII, out strInput) || !DateTime.TryParseExact(strInput, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return null;
            return result;
        }

        public static DateTime? GetDateTimeFromDDMMYYhhmmss(this byte[] dateBytes, byte[] timeBytes)
        {
            DateTime? date = GetDateFromDDMMYY(dateBytes);
            DateTime? time = GetTimeFromHHMMSS(timeBytes);
            // If either part fails to parse, the combined result is null; no partial value is
            // returned.
            if (!date.HasValue || !time.HasValue)
            {
                return null;
            }
            // Takes the day, month and year from the first value and the hour, minute and second
            // from the second. The result has DateTimeKind.Unspecified, unlike the local time from
            // GetDateFromUnixTimeStamp.
            return new DateTime(date.Value.Year, date.Value.Month, date.Value.Day, time.Value.Hour, time.Value.Minute, time.Value.Second);
        }
    }

}
