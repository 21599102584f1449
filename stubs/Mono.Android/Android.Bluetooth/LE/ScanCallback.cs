// Stand-in for Xamarin.Android's Android.Bluetooth.LE.ScanCallback (Mono.Android): receives scan results from a background thread.
namespace Android.Bluetooth.LE
{
    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result)
        {
        }

        public virtual void OnScanFailed(ScanFailure errorCode)
        {
        }
    }
}
