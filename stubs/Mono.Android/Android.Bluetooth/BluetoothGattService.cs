// Stand-in for Xamarin.Android's Android.Bluetooth.BluetoothGattService (Mono.Android): a service of the remote GATT table.
using System.Collections.Generic;

namespace Android.Bluetooth
{
    public sealed class BluetoothGattService : Java.Lang.Object
    {
        internal BluetoothGattService(Java.Util.UUID uuid, IList<BluetoothGattCharacteristic> characteristics)
        {
            Uuid = uuid;
            Characteristics = characteristics;
        }

        public Java.Util.UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics { get; }
    }
}
