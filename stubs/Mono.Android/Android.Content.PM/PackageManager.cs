// Stand-in for Xamarin.Android's Android.Content.PM.PackageManager (Mono.Android): the phone has Bluetooth LE and GPS; the app store stand-in has installed no other app.
namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";
        public const string FeatureLocationGps = "android.hardware.location.gps";

        public virtual bool HasSystemFeature(string name)
        {
            // Fixed answer here, where Android asks the hardware.
            return name == FeatureBluetoothLe || name == FeatureLocationGps;
        }

        public virtual Android.Content.Intent GetLaunchIntentForPackage(string packageName)
        {
            return null;
        }
    }
}
