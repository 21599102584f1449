/*
 * Registers the Android IDecommissionService, which checks whether a package has a launch intent,
 * starts that package, or opens its Play Store page through the market scheme.
 */
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(IPress.Droid.DependencyService.DecommissionService))]

namespace IPress.Droid.DependencyService
{
    /// <summary>
    /// Finds, opens or offers in the Play Store the app that succeeds this one.
    /// </summary>
    public class DecommissionService : IDecommissionService
    {
        public bool IsAppInstalled(string packageName)
        {
            // An installed package without a launcher entry also gives null here, so it counts as
            // not installed.
            return Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(packageName) != null;
        }

        public void OpenLinkApp(string packageName)
        {
            // This looks the launch intent up again, so it relies on IsAppInstalled having been
            // true.
            MainActivity.Instance.StartActivity(Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(packageName));
        }

        public void OpenPublicStore(string packageName)
        {
            MainActivity.Instance.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + packageName)));
        }
    }
}
