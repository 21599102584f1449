// Stand-in for Xamarin.Android's Android.Bluetooth.BluetoothDevice (Mono.Android): a remote device found on the simulated radio.
using System.Linq;

namespace Android.Bluetooth
{
    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(ISimulatedPeripheral peripheral)
        {
            Peripheral = peripheral;
        }

        internal ISimulatedPeripheral Peripheral { get; }

        public string Address => Peripheral.Address;

        public string Name => Peripheral.Name;

        public Android.OS.ParcelUuid[] GetUuids()
        {
            return Peripheral.AdvertisedServiceUuids.Select(u => new Android.OS.ParcelUuid(Java.Util.UUID.FromString(u))).ToArray();
        }

        /// <summary>
        /// autoConnect is ignored and the connection is attempted at once, whereas Android with
        /// autoConnect true waits until the device becomes available.
        /// </summary>
        public BluetoothGatt ConnectGatt(Android.Content.Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            return new BluetoothGatt(this, callback);
        }
    }
}
