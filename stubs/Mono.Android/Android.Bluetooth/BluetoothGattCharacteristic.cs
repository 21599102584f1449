// Stand-in for Xamarin.Android's Android.Bluetooth.BluetoothGattCharacteristic (Mono.Android): a characteristic of the remote GATT table and its last value.
using System.Collections.Generic;
using System.Linq;

namespace Android.Bluetooth
{
    public sealed class BluetoothGattCharacteristic : Java.Lang.Object
    {
        private readonly List<BluetoothGattDescriptor> _descriptors = new List<BluetoothGattDescriptor>();
        private byte[] _value;

        internal BluetoothGattCharacteristic(Java.Util.UUID uuid, GattProperty properties)
        {
            Uuid = uuid;
            // Only a client configuration descriptor is ever created, and only for notify or
            // indicate; Android lists every descriptor the peripheral declares.
            if ((properties & (GattProperty.Notify | GattProperty.Indicate)) != 0)
                _descriptors.Add(new BluetoothGattDescriptor(BluetoothGattDescriptor.ClientCharacteristicConfiguration, this));
        }

        public Java.Util.UUID Uuid { get; }

        public GattWriteType WriteType { get; set; } = GattWriteType.Default;

        public byte[] GetValue()
        {
            return _value;
        }

        public bool SetValue(byte[] value)
        {
            _value = value == null ? null : (byte[])value.Clone();
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(Java.Util.UUID uuid)
        {
            return _descriptors.FirstOrDefault(d => d.Uuid.Equals(uuid));
        }
    }
}
