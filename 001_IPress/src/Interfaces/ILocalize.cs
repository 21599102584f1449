using System.Globalization;

namespace IPress
{
	/// <summary>
	/// The device's culture settings, implemented by the platform head.
	/// </summary>
	public interface ILocalize
	{
		CultureInfo GetDeviceCulture();

		CultureInfo GetCurrentCulture();

		void SetCulture(CultureInfo culture);
	}
}
