/*
 * Registers the Android ILocalize, which reports the device's installed UI culture and the current
 * UI culture, and applies a chosen culture.
 */
using System.Globalization;
using System.Threading;

[assembly: Xamarin.Forms.Dependency(typeof(IPress.Droid.DependencyService.Localize))]

namespace IPress.Droid.DependencyService
{
    /// <summary>
    /// The device's language and the culture the app runs in.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetDeviceCulture()
        {
            return CultureInfo.InstalledUICulture;
        }

        public CultureInfo GetCurrentCulture()
        {
            return CultureInfo.CurrentUICulture;
        }

        public void SetCulture(CultureInfo culture)
        {
            // This sets both the formatting culture and the UI culture of the calling thread.
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // The defaults make threads created later that set no culture of their own use this
            // one too.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
