using System.Globalization;

namespace IPress
{
	/// <summary>
	/// FallbackCulture is the first entry of AvailableCultures, so reordering that array changes
	/// the fallback.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// The cultures the resources exist for.
		/// </summary>
		public static readonly CultureInfo[] AvailableCultures = { new CultureInfo("en"), new CultureInfo("de") };

		/// <summary>
		/// The culture used when the device culture is not available.
		/// </summary>
		public static readonly CultureInfo FallbackCulture = AvailableCultures[0];
	}
}
