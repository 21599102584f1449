// Stand-in for AndroidX.Core.App.ActivityCompat (Xamarin.AndroidX.Core): the permission request goes to the host (DeviceScreen),
// whose answer reaches the activity's OnRequestPermissionsResult.
namespace AndroidX.Core.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            Android.App.DeviceScreen.RequestPermissions(activity, permissions, requestCode);
        }
    }
}
