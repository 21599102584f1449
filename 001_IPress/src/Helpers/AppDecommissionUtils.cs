/*
 * Holds package names, a display interval and a deadline check used when retiring the app.
 */
using System;

namespace IPress.Helpers
{
	public class AppDecommissionUtils
	{
		public AppDecommissionUtils()
		{
		}

		public static string ZENMEBEX_LINK_PACKAGE_NAME = "com.zenmebex.klaukelinkapp";
		public static string MILALIO_LINK_PACKAGE_NAME = "com.Milalio.GL530";
		
		/// <summary>
		/// One day: 1000 × 60 × 60 × 24 = 86,400,000 milliseconds.
		/// </summary>
		public static readonly long DECOMMISION_PAGE_DISPLAY_INTERVAL_MILLISECONDS = 1000 * 60 * 60 * 24;

		public static bool isDecommissionDeadlineReached() {
			// Compares against local time, so the moment of change depends on the device's time
			// zone.
			return new DateTime(2023, 10, 31, 0, 0, 0, 0) < DateTime.Now;
		}
	}
}
