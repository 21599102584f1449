/*
 * Converts a DateTime to whole seconds since the Unix epoch.
 */
using System;

namespace IPress
{
	public static class DateTimeExtensions
	{
		public static int ToUnixTimeStamp(this DateTime dateTime)
		{
			// Fractional seconds are rounded, not truncated.
			return Convert.ToInt32(dateTime.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
		}
	}
}
