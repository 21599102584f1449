// Stand-in for Xamarin.Android's Android.Bluetooth.BluetoothManager (Mono.Android).
namespace Android.Bluetooth
{
    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
    }
}
